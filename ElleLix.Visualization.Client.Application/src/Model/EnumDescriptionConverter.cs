using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace ElleLix.Visualization.Client.Application.Model
{
   /// <summary>
   /// Class for localizing enumerated types.
   /// </summary>
   public class EnumDescriptionConverter : EnumConverter
   {
      private Type enumObjectType;

      /// <summary>
      /// Initializes a new instance of the <see cref="EnumDescriptionConverter"/> class.
      /// </summary>
      /// <param name="type">Takes the type of the enum to be localized</param>
      public EnumDescriptionConverter(Type type)
          : base(type)
      {
         this.enumObjectType = type;

      }

      /// <summary>
      /// Gets or sets the EnumType object, which is enumObjectType
      /// </summary>
      protected Type EnumObjectType
      {
         get
         {
            return this.enumObjectType;
         }

         set
         {
            this.enumObjectType = value;
         }
      }

      /// <summary>
      /// Get description on an enum value.
      /// </summary>
      /// <param name="value">The enum value.</param>
      /// <returns>Description of the value.</returns>
      public static string GetEnumDescription(Enum value)
      {
         // The lookup also finds subclasses such as CustomDescriptionAttribute, so their localized
         // text is returned. The value must be a single named member, since GetField looks it up
         // by its ToString() name.
         var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
         if (attributes.Length == 0)
         {
            return value.ToString();
         }

         return attributes[0].Description;
      }
      /// <summary>
      /// Get the description for an enum.
      /// </summary>
      /// <param name="enumType">Type of enum.</param>
      /// <param name="name">Name of enum.</param>
      /// <returns> the description for the enum.</returns>
      public static string GetEnumDescription(Type enumType, string name)
      {
         // name must be a declared member name of the enum type.
         var attributes = enumType.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
         if (attributes.Length == 0)
         {
            return name;
         }

         return attributes[0].Description;
      }

      /// <summary>
      /// Retieves the enum value by description.
      /// </summary>
      /// <param name="enumType">Type of the enum object.</param>
      /// <param name="description">String  value.</param>
      /// <returns>The enum value, if found. </returns>
      public static object GetEnumValue(Type enumType, string description)
      {
         // Fields are checked in declaration order, and the first whose description or name
         // exactly equals the text wins. With no match, the input string itself is returned rather
         // than an enum value.
         foreach (System.Reflection.FieldInfo fieldInfo in enumType.GetFields())
         {
            var attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if (attributes.Length > 0 && attributes[0].Description == description)
            {
               // The argument is ignored for the static member fields.
               return fieldInfo.GetValue(fieldInfo.Name);
            }
            else if (fieldInfo.Name == description)
            {
               return fieldInfo.GetValue(fieldInfo.Name);
            }
         }

         return description;
      }

      /// <summary>
      /// Gets all the possible values and their descriptions for an enum
      /// </summary>
      /// <typeparam name="TEnum">The Enum to check</typeparam>
      /// <returns>An ienumerable of key value pairs</returns>
      [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Type used in return value")]
      public static IEnumerable<EnumValueDescription> GetAllValuesAndDescriptions<TEnum>()
      {
         // TEnum must be an enum type, or Enum.GetValues throws. The query is deferred, so
         // descriptions are read again each time it is enumerated.
         return from Enum e in Enum.GetValues(typeof(TEnum))
                 select new EnumValueDescription { Value = e, Description = GetEnumDescription(e) };
      }

      ///<inheritdoc />
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
         // Only string is offered as a target type.
         return destinationType == typeof(string);
      }

      ///<inheritdoc />
      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
         if (value is Enum && destinationType == typeof(string))
         {
            return EnumDescriptionConverter.GetEnumDescription((Enum)value);
         }

         // A string is taken as a member name and converted to that member's description.
         if (value is string && destinationType == typeof(string))
         {
            return EnumDescriptionConverter.GetEnumDescription(this.enumObjectType, (string)value);
         }

         return base.ConvertTo(context, culture, value, destinationType);
      }

      ///<inheritdoc />
      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
         return sourceType == typeof(string);
      }

      ///<inheritdoc />
      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
         if (value is string)
         {
            return GetEnumValue(this.enumObjectType, (string)value);
         }
         if (value is Enum)
         {
            return GetEnumDescription((Enum)value);
         }

         return base.ConvertFrom(context, culture, value);
      }
   }
}
