using System;

namespace TALTALOR.Common.Base
{
    public static class ObjCreator
    {
        /// <summary>
        /// Creates an instance of the type that an assembly-qualified class name names; throws for an unknown or empty name.
        /// </summary>
        public static object CreateObject(string className)
        {
            return Activator.CreateInstance(Type.GetType(className, true));
        }
    }
}
