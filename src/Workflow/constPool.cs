/*
 * Holds program-wide defaults and reads the two INI files in the working directory. The map marker
 * and track line symbols are built on first access and cached, so every caller shares one
 * instance, while the scales and the timer interval are plain fields. GetSettingValue returns one
 * key's value from Setting.ini, and GetTranslation returns one section of Dictionary.ini as
 * key/value pairs.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Analyst3D;


namespace BackgroundControl.Workflow
{
    public static class constPool
    {
        #region 运控系统-设置界面常量
        private static ICharacterMarkerSymbol mapSatMarSymbol;
        /// <summary>
        /// LayerControl地图中卫星显示符号标识
        /// </summary>
        public static ICharacterMarkerSymbol MapSatMarSymbol
        {
            get
            {
                if (mapSatMarSymbol == null)
                {
                    mapSatMarSymbol = new CharacterMarkerSymbolClass();
                    IColor color = new RgbColorClass() { Red = 255, Green = 0, Blue = 0 };
                    stdole.IFontDisp font = (stdole.IFontDisp)new stdole.StdFontClass();
                    font.Name = "ESRI Default Marker";
                    mapSatMarSymbol.Font = font;
                    mapSatMarSymbol.Color = color;
                    mapSatMarSymbol.Size = 20;
                    mapSatMarSymbol.CharacterIndex = 50;
                }
                return mapSatMarSymbol;
            }
        }

        public static satOrbitScale iniScale = satOrbitScale.OneSecond;
        public static satOrbitScale trackLineIniScale = satOrbitScale.OneSecond;
        
        public static int timerInterval = 1000;

        private static ILineSymbol mapTrackLineSymbol;
        public static ILineSymbol MapTrackLineSymbol
        {
            get
            {
                if (mapTrackLineSymbol == null)
                {
                    mapTrackLineSymbol = new SimpleLineSymbolClass();
                    IColor color = new RgbColorClass() { Red = 220, Green = 0, Blue = 0 };
                    mapTrackLineSymbol.Width = 1;
                    mapTrackLineSymbol.Color = color;
                }
                return mapTrackLineSymbol;
            }
        }
        
        
        /// <summary>
        /// Both paths are fixed once, when the class is first used, so a later change of the
        /// current directory does not move them.
        /// </summary>
        private static string settingPath = Environment.CurrentDirectory + "\\Setting.ini";
        private static string dictionaryPath = Environment.CurrentDirectory + "\\Dictionary.ini";

        public static string GetSettingValue(string section, string key)
        {
            if (section == "" || key == "") return "";
            // The file is read outside the try, so a missing Setting.ini throws to the caller
            // instead of returning "".
            string[] strLines = File.ReadAllLines(settingPath);

            try
            {
                // A missing section, or a key missing from the last section, runs past the last
                // line; the resulting exception is caught, so the method returns "". A key missing
                // from an earlier section returns "" at the next section's header.
                int idx = 0;
                while (strLines[idx] != "[" + section + "]") idx ++;
                while (!strLines[idx].StartsWith(key + "="))
                    if (strLines[++idx].StartsWith("[")) return "";

                // Matching is exact, with no spaces allowed around the header name or the '='.
                // Everything after the first '=' is returned untrimmed, so a line
                // InitialMap=\maps\a.tif gives \maps\a.tif.
                return strLines[idx].Substring(key.Length + 1, strLines[idx].Length - key.Length - 1);
            }
            catch
            {
                return "";
            }
        }

        public static Dictionary<string, string> GetTranslation(string section)
        {
            if (section == "") return null;
            string[] strLines = File.ReadAllLines(dictionaryPath, Encoding.Unicode);
            Dictionary<string, string> translatePair = new Dictionary<string, string>();
            
            try
            {
                // The file is read as UTF-16 little-endian, and the header line is skipped. A
                // missing section runs past the end, and the caught exception makes the method
                // return null.
                int idx = 0;
                while (strLines[idx] != "[" + section + "]") idx++; idx++;
                
                // Reading stops at a blank line or the end of the file, so a section with no
                // entries gives an empty dictionary. A following header with no blank line before
                // it, a line with no '=', or a duplicate key throws, and the whole result becomes
                // null. Text after a second '=' is dropped.
                for (; idx < strLines.Length && strLines[idx] != ""; idx++)
                {
                    string line = strLines[idx];
                    string[] pair = line.Split(new char[] { '=' });
                    translatePair.Add(pair[0], pair[1]);
                }
                return translatePair;
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
