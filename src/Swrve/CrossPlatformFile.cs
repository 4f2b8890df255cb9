/*
 * Static file helpers built on `System.IO` for deleting, checking, reading and writing whole files
 * as bytes or text. Each call opens and disposes its own stream, so no handle stays open between
 * calls. The read methods throw `FileNotFoundException` for a missing file because they open with
 * `FileMode.Open`. The write methods create the file or truncate an existing one before writing.
 */
using System.IO;
using RALREVAN;

namespace Swrve
{
    //**********************************************************************
    //**********************************************************************
    public static class CrossPlatformFile
    {
        //**********************************************************************
        //**********************************************************************
        public static void Delete ( string path )
        {
            // `File.Delete` does not throw when the file is absent, but it does throw when the
            // directory part of the path does not exist.
            File.Delete ( path );
        }

        //**********************************************************************
        //**********************************************************************
        public static bool Exists ( string path )
        {
            // `File.Exists` returns false instead of throwing for a null, empty or invalid path,
            // or one the caller may not read.
            return File.Exists ( path );
        }

        //**********************************************************************
        //**********************************************************************
        public static byte [ ] ReadAllBytes ( string path )
        {
            byte [ ] bytes = null;

            using ( FileStream fs = new FileStream ( path, FileMode.Open ) )
            {
                // The buffer is sized from the file length at the moment it is opened.
                bytes = new byte [ fs.Length ];
                using ( BinaryReader binaryReader = new BinaryReader ( fs ) )
                {
                    binaryReader.Read ( bytes, 0, ( int )fs.Length );
                }
            }

            return bytes;
        }

        //**********************************************************************
        //**********************************************************************
        public static string LoadText ( string path )
        {
            string text = null;
            // `StreamReader` reads as UTF-8 by default and switches encoding if the file starts
            // with a byte order mark.
            using ( FileStream fs = new FileStream ( path, FileMode.Open ) )
            {
                using ( StreamReader streamReader = new StreamReader ( fs ) )
                {
                    text = streamReader.ReadToEnd ( );
                }
            }
            return text;
        }

        //**********************************************************************
        //**********************************************************************
        public static void SaveBytes ( string path, byte [ ] bytes )
        {
            // `FileMode.Create` makes a new file or empties an existing one, so earlier contents
            // are never kept.
            using ( FileStream fs = File.Open ( path, FileMode.Create ) )
            {
                using ( BinaryWriter binaryWriter = new BinaryWriter ( fs ) )
                {
                    // Writes the array as raw bytes with no length prefix; `BinaryWriter` adds a
                    // prefix only for strings.
                    binaryWriter.Write ( bytes );
                }
            }
        }

        //**********************************************************************
        //**********************************************************************
        public static void SaveText ( string path, string data )
        {
            // Truncates any existing file before writing.
            using ( FileStream fs = new FileStream ( path, FileMode.Create ) )
            {
                using ( StreamWriter streamWriter = new StreamWriter ( fs ) )
                {
                    // `StreamWriter` on a stream defaults to UTF-8 without a byte order mark.
                    // Disposing it flushes the text and closes the underlying stream.
                    streamWriter.Write ( data );
                }
            }
        }
    }
}
