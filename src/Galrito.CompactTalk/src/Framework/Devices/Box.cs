/*
 * Describes a box on a tray that can be serialized by data contract, and converts it to and from a
 * display string of the form name (xPos;yPos;xSize;ySize;para1;para2). MakeFullName builds that
 * string, MakeBoxOfFullName parses it back, and GetNameFromFullName reuses the parser to get only
 * the name.
 */
using System;
using System.Runtime.Serialization;

namespace Galrito.CompactTalk.Framework.Devices
{
    [DataContract( Namespace="http://www.galrito.example/CompactTalk" )]
    public class Box
    {
        public Box()
        {
            Name = "";
            XPos = 0;
            YPos = 0;
            XSize = 0;
            YSize = 0;
            // Para1 starts at -1, not 0, so a new box or a string with the wrong field count keeps
            // -1.
            Para1 = -1;
            Para2 = "";
        }

        [DataMember]
        public string Name  { get; set; }

        [DataMember]
        public int XPos { get; set; }

        [DataMember]
        public int YPos { get; set; }

        [DataMember]
        public int XSize  { get; set; }

        [DataMember]
        public int YSize { get; set; }

        [DataMember]
        public int Para1 { get; set; }

        [DataMember]
        public string Para2 { get; set; }

        public static string MakeFullName(string name, int xPos, int yPos, int xSize, int ySize, int para1, string para2)
        {
            return name + " (" + xPos.ToString() + ";" + yPos.ToString() + ";" + xSize.ToString() + ";" + ySize.ToString() + ";" + para1.ToString() + ";" + para2 + ")";
        }

        public static string GetNameFromFullName(string fullName)
        {
            Box box = Box.MakeBoxOfFullName(fullName);

            // A string without '(' gives an empty name instead of null.
            if( box == null )
                return "";

            return box.Name;
        }

        public static Box MakeBoxOfFullName(string fullName)
        {
            Box box = new Box();
            // The first '(' ends the name, so a name that contains '(' does not parse back to the
            // same box.
            int nBeginBrackets = fullName.IndexOf( '(' );
            if( -1 == nBeginBrackets )
                return null;
            
            box.Name = fullName.Substring( 0, nBeginBrackets ).Trim();

            string[] paras = fullName.Remove( 0, nBeginBrackets + 1 ).TrimEnd( ')' ).Split( ';' );
            // For example, 'Shelf (10;20;30;40;1;x)' gives Name 'Shelf', XPos 10, YPos 20, XSize
            // 30, YSize 40, Para1 1 and Para2 'x'. Any count other than six leaves the constructor
            // defaults, and a non-numeric field makes Int32.Parse throw.
            if( 6 == paras.Length )
            {
                box.XPos = Int32.Parse( paras[0] );
                box.YPos = Int32.Parse( paras[1] );
                box.XSize = Int32.Parse( paras[2] );
                box.YSize = Int32.Parse( paras[3] );
                box.Para1 = Int32.Parse( paras[4] );
                box.Para2 = paras[5];
            }

            return box;
        }
    };
}
