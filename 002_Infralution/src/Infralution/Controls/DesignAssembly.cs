using System;

namespace Infralution.Controls
{
    /// <summary>
    /// Provides details of the design assembly name to allow design time support 
    /// to be defined in a different assembly.
    /// DO NOT FULLY QUALIFY this class name as the versioning needs to be consistent 
    /// with the other designers and a change to the version required updating all 
    /// design attributes.
    /// </summary>
    public static class DesignAssembly
    {
        /// <summary>
        /// Version here must equal the design assembly's version and key token; otherwise designer
        /// attributes naming this string fail to load that assembly.
        /// </summary>
        public const string Name = "Infralution.Controls.Design, Version=4.1.0.0" +
            ", Culture=neutral, PublicKeyToken=3e7e8e3744a5c13f";
    }
}
