// Stand-in for the PlayStation Mobile SDK: shader program (Sce.PlayStation.Core.Graphics.ShaderProgram).
// There is no GPU: a program is the list of its uniforms and attributes, read from a text
// placeholder .cgx file; the values and bindings set on it are checked and not kept.
//
// .cgx placeholder format (UTF-8 text, an optional BOM, one entry per line):
//     uniform NAME
//     attribute NAME
// Leading and trailing blanks are ignored, as are blank lines and lines starting with '#' or "//".
// Anything after NAME on the line is ignored. Indices follow the order of the lines, counted
// separately for uniforms and for attributes; a name repeated in its kind keeps its first index.
// Any other line is an error (ArgumentException), so a real compiled binary is refused.
using System;
using System.Collections.Generic;
using System.Text;

namespace Sce.PlayStation.Core.Graphics
{
	public class ShaderProgram : IDisposable
	{
		private readonly List<string> uniformNames = new List<string>();
		private readonly List<string> attributeNames = new List<string>();

		public ShaderProgram( byte[] fileImage )
		{
			if ( fileImage == null )
			{
				throw new ArgumentNullException( nameof( fileImage ) );
			}
			Parse( new UTF8Encoding( false, false ).GetString( fileImage ) );
		}

		public int UniformCount
		{
			get { return uniformNames.Count; }
		}

		public string GetUniformName( int index )
		{
			CheckUniform( index );
			return uniformNames[index];
		}

		/// <summary>
		/// The index of the named attribute, -1 when the program has none of that name.
		/// </summary>
		public int FindAttribute( string name )
		{
			return attributeNames.IndexOf( name );
		}

		/// <summary>
		/// Binds the named attribute to a vertex stream index; without a GPU only the name is checked.
		/// </summary>
		public void SetAttributeBinding( int index, string name )
		{
			if ( name == null )
			{
				throw new ArgumentNullException( nameof( name ) );
			}
		}

		public void SetUniformValue( int index, ref Matrix4 value )
		{
			SetValue( index );
		}

		public void SetUniformValue( int index, ref Vector3 value )
		{
			SetValue( index );
		}

		public void SetUniformValue( int index, ref Vector4 value )
		{
			SetValue( index );
		}

		/// <summary>
		/// Sets the uniform array's elements [to .. to+count) from value[from .. from+count).
		/// </summary>
		public void SetUniformValue( int index, Vector4[] value, int to, int from, int count )
		{
			if ( value == null )
			{
				throw new ArgumentNullException( nameof( value ) );
			}
			if ( to < 0 || from < 0 || count < 0 || from + count > value.Length )
			{
				throw new ArgumentOutOfRangeException( nameof( count ) );
			}
			SetValue( index );
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// An index of -1 (a uniform the program does not have) is ignored.
		/// </summary>
		private void SetValue( int index )
		{
			if ( index >= 0 )
			{
				CheckUniform( index );
			}
		}

		private void CheckUniform( int index )
		{
			if ( index < 0 || index >= uniformNames.Count )
			{
				throw new ArgumentOutOfRangeException( nameof( index ) );
			}
		}

		private void Parse( string text )
		{
			string[] lines = text.Split( '\n' );
			for ( int i = 0; i < lines.Length; i++ )
			{
				string line = lines[i].Trim().TrimStart( '\uFEFF' );
				if ( line.Length == 0 || line.StartsWith( "#" ) || line.StartsWith( "//" ) )
				{
					continue;
				}
				string[] words = line.Split( new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
				List<string> list = null;
				if ( words.Length >= 2 && words[0] == "uniform" )
				{
					list = uniformNames;
				}
				else if ( words.Length >= 2 && words[0] == "attribute" )
				{
					list = attributeNames;
				}
				if ( list == null )
				{
					throw new ArgumentException( string.Format( "Not a placeholder shader: line {0} is \"{1}\" (expected \"uniform NAME\" or \"attribute NAME\")", i + 1, line ) );
				}
				if ( !list.Contains( words[1] ) )
				{
					list.Add( words[1] );
				}
			}
		}
	}
}
