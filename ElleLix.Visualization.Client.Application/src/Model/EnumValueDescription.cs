using System;

namespace ElleLix.Visualization.Client.Application.Model
{
   /// <summary>
   /// Class that represents a pair of enum value and description
   /// </summary>
   public sealed class EnumValueDescription
   {
      /// <summary>
      /// The enum value
      /// </summary>
      public Enum Value { get; set; }

      /// <summary>
      /// The description of the value
      /// </summary>
      public string Description { get; set; }
   }
}
