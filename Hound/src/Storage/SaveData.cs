/*
 * Keeps a string-keyed table of values and stores it as a UTF-8 text file under /Documents, one
 * key=value line per entry, each line optionally encrypted with a secret key and iteration count.
 * Typed setters put values in the table and set the dirty flag; Save writes the table to a cache
 * file and moves it over the target, Load reads the file back and merges its entries into the
 * table, and both clear the flag on success. Passing true to Save or Load skips the work while no
 * change has been made since the last successful save or load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Hound.Storage
{
    public class SaveData
    {
        public static string Location
        {
            get { return "/Documents"; }
        }
        public string FullPath
        {
            // Static Exists and Delete build the same path from a bare name, so they address the
            // file an instance with that name would use.
            get { return string.Format("{0}/{1}", Location, name); }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Save writes here first and only then replaces FullPath, so a failure while writing
        /// leaves the previous file in place.
        /// </summary>
        private string Temp
        {
            get { return StorageService._getCachePath(name, StorageService.AccessType.Document); }
        }
        protected string name;
        protected string secret;
		protected int iteration;
        protected bool dirty;

        /// <summary>
        /// Values keep their typed form after a setter but are strings after Load or Encoding; the
        /// getters read both by parsing ToString().
        /// </summary>
        protected Dictionary<string, object> saves;
		

        public SaveData( string filename )
        {
            name   = filename      ;
            // An empty secret selects plain-text lines, and iteration is then not used.
            secret = ""            ;
			iteration = 0          ;
            // Starting dirty means the first Save(true) or Load(true) is never skipped.
            dirty  = true          ;
            saves  = new Dictionary<string, object>();
        }
        [Obsolete( "Use SaveData( string filename, string secretkey, int secretiteration )" )]
        public SaveData( string filename, string secretkey )
        {
            name   = filename   ;
            secret = secretkey  ;
            iteration = 1000    ;
            dirty  = true       ;
            saves  = new Dictionary<string, object>();
        }
        public SaveData( string filename, string secretkey, int secretiteration )
        {
            name   = filename      ;
            secret = secretkey     ;
			iteration = secretiteration;
            dirty  = true          ;
            saves  = new Dictionary<string, object>();
        }

        public virtual bool Exists()
        {
            return System.IO.File.Exists( FullPath );
        }
        public static bool Exists( string filename )
        {
            string file = Location + "/" + filename;
            return System.IO.File.Exists( file );
        }

        public virtual SaveResult Save()
        {
            return Save( false );
        }
        public virtual SaveResult Save( bool checkmodify )
        {
            if( checkmodify && !dirty ){ return SaveResult.Success; }
            // An empty table writes an empty file. Every failure, including the line-break check
            // below and any exception from encryption or file access, returns Failed with dirty
            // still set, so a later Save(true) tries again.
            try
            {
                string msg = "";
                foreach( KeyValuePair<string, object> val in saves )
                {
                    // A key holding '=' would split at the wrong place on load, since Load splits
                    // at the first '='; a value holding a line break fails a plain-text save.
                    string tmp = string.Format( "{0}={1}", val.Key, val.Value );
                    if( string.IsNullOrEmpty( secret ) )
                    {
                        if( tmp.IndexOfAny( new char[] { '\r', '\n' } ) >= 0 ){ return SaveResult.Failed; }
                        msg += tmp + "\r\n";
                    }
                    else
                    {
						// The iteration count is set through the Encryption type just before each
						// call, so any value another SaveData left there is replaced by this
						// object's own.
						Encryption.iterationCount = iteration;
                        msg += Encryption.EncryptString( tmp, secret ) + "\r\n";
                    }
                }
                string temp = Temp;
                using( StreamWriter sw = new StreamWriter( temp, false, System.Text.Encoding.UTF8 ) )
                {
                    sw.Write( msg );
                }
                string full = FullPath;
                // System.IO.File.Move does not overwrite, so the old file must be deleted first.
                System.IO.File.Delete( full );
                System.IO.File.Move( temp, full );
                dirty = false;
            }
            catch
            {
                return SaveResult.Failed;
            }
            return SaveResult.Success;
        }
        public virtual LoadResult Load()
        {
            return Load( false );
        }
        public virtual LoadResult Load( bool checkmodify )
        {
            // Nothing was set since the last successful save or load, so the file is not read
            // again.
            if( checkmodify && !dirty ){ return LoadResult.Success; }
            string full = FullPath;
            // A missing file is reported apart from a read failure and leaves the table untouched.
            if( !System.IO.File.Exists( full ) ){ return LoadResult.NotExist; }
            try
            {
                // All lines are read before any is parsed, so the reader is closed before
                // decryption or parsing can throw.
                List<string> list = new List<string>();
                using( StreamReader sr = new StreamReader( full, System.Text.Encoding.UTF8 ) )
                {
                    string s;
                    while( ( s = sr.ReadLine() ) != null )
                    {
                        list.Add( s );
                    }
                }
                foreach( string s in list )
                {
                    string msg = s;
                    if( !string.IsNullOrEmpty( secret ) )
                    {
						Encryption.iterationCount = iteration;
                        msg = Encryption.DecryptString( msg, secret );
                    }
                    // Splits at the first '=' only, so "name=a=b" gives key "name" and value
                    // "a=b". A line without '=' has no second part, which ends the load as Failed
                    // while keeping the entries merged before it.
                    string[] key_value = msg.Split( new char[] { '=' }, 2 );
                    // Entries merge into the table: loaded keys overwrite, and keys absent from
                    // the file stay.
                    saves[key_value[0]] = key_value[1];
                }
                dirty = false;
            }
            catch
            {
                return LoadResult.Failed;
            }
            return LoadResult.Success;
        }
        public virtual void Delete()
        {
            System.IO.File.Delete( FullPath );
        }
        public static void Delete( string filename )
        {
            string file = Location + "/" + filename;
            System.IO.File.Delete( file );
        }
        /// <summary>
        /// Produces the table as unencrypted key=value lines ending in \r\n, the format Encoding
        /// reads.
        /// </summary>
        public string Decoding()
        {
            string msg = "";
            foreach( KeyValuePair<string, object> val in saves )
            {
                string tmp = string.Format( "{0}={1}", val.Key, val.Value );
                msg += tmp + "\r\n";
            }
            return msg;
        }
        public void Encoding( string str )
        {
            // Empty lines are dropped by the split; each remaining line needs an '=' or the
            // indexing below throws, and nothing here catches it. Entries merge as in Load, and
            // every value becomes a string.
            string[] list = str.Split( new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
            foreach( string s in list )
            {
                string[] key_value = s.Split( new char[] { '=' }, 2 );
                saves[key_value[0]] = key_value[1];
            }
            dirty = true;
        }

        public bool ContainsKey( string key )
        {
            return saves.ContainsKey( key );
        }
        /// <summary>
        /// IsMatch finds the pattern anywhere in a key unless it is anchored: "stage" matches both
        /// "stage1" and "bonusstage". The result is a new dictionary, so adding or removing entries
        /// there leaves the table unchanged.
        /// </summary>
        public Dictionary<string, object> Collection( string regex )
        {
            return Collection( new Regex( regex ) );
        }
        public Dictionary<string, object> Collection( Regex regex )
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            foreach( var data in saves )
            {
                if( regex.IsMatch( data.Key ) )
                {
                    dictionary.Add( data.Key, data.Value );
                }
            }
            return dictionary;
        }
        
        public bool GetBool( string key, bool _default )
        {
            if( saves.ContainsKey( key ) )
            {
                // bool.Parse reads back the True or False text that formatting writes, ignoring
                // case, but throws on any other text instead of returning _default.
                return bool.Parse( saves[key].ToString() );
            }
            return _default;
        }
        public void SetBool( string key, bool value )
        {
            // Each setter marks the table dirty even when the stored value is unchanged.
            saves[key] = value;
            dirty  = true;
        }
        public byte GetByte( string key, byte _default )
        {
            if( saves.ContainsKey( key ) )
            {
                byte n;
                // Unparsable or out-of-range text falls back to _default: "300" is beyond byte and
                // returns it.
                if( byte.TryParse( saves[key].ToString(), out n ) ){ return n; }
            }
            return _default;
        }
        public void SetByte( string key, byte value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public short GetShort( string key, short _default )
        {
            if( saves.ContainsKey( key ) )
            {
                short n;
                if( short.TryParse( saves[key].ToString(), out n ) ){ return n; }
            }
            return _default;
        }
        public void SetShort( string key, short value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public ushort GetUShort( string key, ushort _default )
        {
            if( saves.ContainsKey( key ) )
            {
                ushort n;
                if( ushort.TryParse( saves[key].ToString(), out n ) ){ return n; }
            }
            return _default;
        }
        public void SetUShort( string key, ushort value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public int GetInt( string key, int _default )
        {
            if( saves.ContainsKey( key ) )
            {
                // Unlike the TryParse getters, text that does not parse as an int throws rather
                // than returning _default; GetFloat behaves the same way.
                return int.Parse( saves[key].ToString() );
            }
            return _default;
        }
        public void SetInt( string key, int value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public long GetLong( string key, long _default )
        {
            if( saves.ContainsKey( key ) )
            {
                long n;
                if( long.TryParse( saves[key].ToString(), out n ) ){ return n; }
            }
            return _default;
        }
        public void SetLong( string key, long value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public float GetFloat( string key, float _default )
        {
            if( saves.ContainsKey( key ) )
            {
                return float.Parse( saves[key].ToString() );
            }
            return _default;
        }
        public void SetFloat( string key, float value )
        {
            saves[key] = value;
            dirty  = true;
        }
        public string GetString( string key, string _default )
        {
            if( saves.ContainsKey( key ) )
            {
                // Returns any stored value as text: after SetInt("a", 5), GetString("a", "") gives
                // "5".
                return saves[key].ToString();
            }
            return _default;
        }
        public void SetString( string key, string value )
        {
            saves[key] = value;
            dirty  = true;
        }
    }
}
