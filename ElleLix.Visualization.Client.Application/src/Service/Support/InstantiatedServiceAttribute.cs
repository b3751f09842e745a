using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElleLix.Diagnostics;
using ElleLix.Visualization.Client.Application.View;

namespace ElleLix.Visualization.Client.Application.Service.Support
{
   /// <summary>
   /// Use to mark services to initialize for side effects.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class)]
   public sealed class InstantiatedServiceAttribute : Attribute
   {
      /// <summary>
      /// Creates one instance of each type that carries this attribute directly and has a public
      /// constructor taking only the App. Other types are skipped. A constructor that throws is
      /// logged and that type is skipped.
      /// </summary>
      internal static IEnumerable<object> CreateServiceInstances(Assembly assembly, App app)
      {
         List<object> result = new List<object>();

         try
         {
            // If GetTypes cannot load a type, the whole scan stops before any instance is created
            // and an empty list is returned.
            var types = assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(InstantiatedServiceAttribute), false).Any());

            foreach (var t in types)
            {
               var ctor
                  = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == typeof(App));

               if (ctor != null)
               {
                  try
                  {
                     result.Add(ctor.Invoke(new object[] { app }));
                  }
                  catch (Exception ex)
                  {
                     Logger.LogWarning(() => ex.ToString());
                  }
               }
            }
         }
         catch (ReflectionTypeLoadException)
         {
            // This can happen when we scan an assembly that has a dependency that 
            // doesn't get loaded by the main app.
         }
         
         return result;
      }
   }
}
