// Stand-in for the GRM exporter: writes a graphic in "GRM" form, a header (format version, graphic
// name, operating mode of the style configuration) followed by the container's definition.
using System;
using System.IO;
using System.Text;
using ElleLix.GlobalSettings.GDCTypes;
using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.Graphics.Exporter
{
    public class SymbolExporter : IDisposable
    {
        public const int FormatVersion = 2;

        public string LibraryPath { get; set; }
        public string RepositoryPath { get; set; }
        public string AlarmClientFilesPath { get; set; }
        public string TrendClientFilePath { get; set; }
        public string SqlDataGridUserCtrlFilePath { get; set; }

        /// <summary>True unless the bytes start with a GRM header of the current format version.</summary>
        public static bool IsConversionRequired(byte[] grm)
        {
            string text = Encoding.UTF8.GetString(grm);
            int end = text.IndexOf('\n');
            return (end < 0 ? text : text.Substring(0, end)) != "GRM " + FormatVersion;
        }

        public byte[] ConvertGraphic(string graphicName, aaSymbolDisplayContainerBase rootContainer)
        {
            using (MemoryStream grm = new MemoryStream())
            {
                byte[] header = Encoding.UTF8.GetBytes(string.Format("GRM {0}\nname {1}\nmode {2}\n", FormatVersion, graphicName, GDCConfig.OperatingMode));
                grm.Write(header, 0, header.Length);
                rootContainer.Save(grm);
                return grm.ToArray();
            }
        }

        public void Dispose()
        {
        }
    }
}
