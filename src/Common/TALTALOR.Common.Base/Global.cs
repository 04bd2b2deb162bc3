/*
 * Declares the metrology unit choices and the XML-shaped configuration of which heads each unit
 * has, and holds the process-wide current unit and configuration.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TALTALOR.Common.Base
{
    public enum MetroUnitType
    {
        MetroUnitA,
        MetroUnitB
    }

    public class SEConfig
    {
        public string Model { get; set; }
    }

    public class MetroUnitConfig
    {
        public bool HaveSE { get; set; }
        public bool HaveSR { get; set; }
        public SEConfig SE { get; set; }
    }

    /// <summary>
    /// The heads each metrology unit has, read from ComponentsConfig.xml.
    /// </summary>
    public class ComponentsConfig
    {
        public MetroUnitConfig MetroUnitA { get; set; }
        public MetroUnitConfig MetroUnitB { get; set; }
    }

    public static class Global
    {
        /// <summary>
        /// Unit A until something sets it.
        /// </summary>
        public static MetroUnitType MetroUnitUseNow { get; set; } = MetroUnitType.MetroUnitA;

        /// <summary>
        /// Read once, from ComponentsConfig.xml in the application folder, when Global is first
        /// used; a missing or malformed file makes that first use throw.
        /// </summary>
        public static ComponentsConfig ComponentsConfig { get; set; } = LoadComponentsConfig();

        private static ComponentsConfig LoadComponentsConfig()
        {
            using (FileStream stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "ComponentsConfig.xml")))
            {
                return (ComponentsConfig)new XmlSerializer(typeof(ComponentsConfig)).Deserialize(stream);
            }
        }
    }
}
