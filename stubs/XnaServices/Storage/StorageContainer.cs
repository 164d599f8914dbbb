// Stand-in for XNA 4.0's StorageContainer (Microsoft.Xna.Framework.Storage), which MonoGame does not have: a
// folder of the device. Paths are relative to it and may use '\' as on XNA's platforms; they are translated
// here, the one place that opens files, and names are reported back with '\'. Streams are real FileStreams.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        readonly string _root;

        internal StorageContainer( string root )
        {
            _root = root;
        }

        string Full( string path )
        {
            return Path.Combine( _root, ( path ?? "" ).Replace( '\\', Path.DirectorySeparatorChar ).TrimStart( Path.DirectorySeparatorChar ) );
        }

        string Relative( string full )
        {
            return Path.GetRelativePath( _root, full ).Replace( Path.DirectorySeparatorChar, '\\' );
        }

        public Stream OpenFile( string file, FileMode mode )
        {
            return new FileStream( Full( file ), mode, FileAccess.ReadWrite, FileShare.Read );
        }

        /// <summary>Creates or truncates the file; missing parent folders are made first.</summary>
        public Stream CreateFile( string file )
        {
            string full = Full( file );
            Directory.CreateDirectory( Path.GetDirectoryName( full ) );
            return new FileStream( full, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
        }

        public void CreateDirectory( string directory )
        {
            Directory.CreateDirectory( Full( directory ) );
        }

        public bool FileExists( string file )
        {
            return File.Exists( Full( file ) );
        }

        public bool DirectoryExists( string directory )
        {
            return Directory.Exists( Full( directory ) );
        }

        public void DeleteFile( string file )
        {
            File.Delete( Full( file ) );
        }

        /// <summary>Deletes the folder and everything in it.</summary>
        public void DeleteDirectory( string directory )
        {
            Directory.Delete( Full( directory ), true );
        }

        /// <summary>Files of a folder, as paths relative to the container.</summary>
        public string[] GetFileNames( string directory )
        {
            return Directory.GetFiles( Full( directory ) ).Select( Relative ).ToArray();
        }

        /// <summary>Folders of a folder, as paths relative to the container.</summary>
        public string[] GetDirectoryNames( string directory )
        {
            return Directory.GetDirectories( Full( directory ) ).Select( Relative ).ToArray();
        }

        /// <summary>A folder holds nothing open between calls: each stream is the caller's to close.</summary>
        public void Dispose()
        {
        }
    }
}
