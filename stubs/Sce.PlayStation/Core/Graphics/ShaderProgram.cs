// Stand-in for the PlayStation Mobile SDK: shader program (Sce.PlayStation.Core.Graphics.ShaderProgram).
// There is no GPU: a program is the list of its uniforms and attributes, read from a text
// placeholder .cgx file, and it keeps the values and bindings set on it.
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
		private readonly Dictionary<int, object> uniformValues = new Dictionary<int, object>();
		private readonly Dictionary<string, int> attributeBindings = new Dictionary<string, int>();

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

		public int AttributeCount
		{
			get { return attributeNames.Count; }
		}

		public string GetUniformName( int index )
		{
			CheckUniform( index );
			return uniformNames[index];
		}

		/// <summary>
		/// The index of the named uniform, -1 when the program has none of that name.
		/// </summary>
		public int FindUniform( string name )
		{
			return uniformNames.IndexOf( name );
		}

		/// <summary>
		/// The index of the named attribute, -1 when the program has none of that name.
		/// </summary>
		public int FindAttribute( string name )
		{
			return attributeNames.IndexOf( name );
		}

		/// <summary>
		/// Binds the named attribute to a vertex stream index. A name the program does not have is
		/// ignored, as a GPU ignores an unused attribute.
		/// </summary>
		public void SetAttributeBinding( int index, string name )
		{
			if ( name == null )
			{
				throw new ArgumentNullException( nameof( name ) );
			}
			if ( attributeNames.Contains( name ) )
			{
				attributeBindings[name] = index;
			}
		}

		/// <summary>
		/// The stream index bound to the named attribute: the binding set, else the attribute's own
		/// index; -1 when the program has no such attribute.
		/// </summary>
		public int GetAttributeBinding( string name )
		{
			int index;
			if ( attributeBindings.TryGetValue( name, out index ) )
			{
				return index;
			}
			return attributeNames.IndexOf( name );
		}

		public void SetUniformValue( int index, ref Matrix4 value )
		{
			SetValue( index, value );
		}

		public void SetUniformValue( int index, ref Vector3 value )
		{
			SetValue( index, value );
		}

		public void SetUniformValue( int index, ref Vector4 value )
		{
			SetValue( index, value );
		}

		/// <summary>
		/// Copies value[from .. from+count) into the uniform array's elements [to .. to+count).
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
			if ( index < 0 )
			{
				return;
			}
			CheckUniform( index );
			object old;
			Vector4[] array = uniformValues.TryGetValue( index, out old ) ? old as Vector4[] : null;
			if ( array == null || array.Length < to + count )
			{
				var grown = new Vector4[to + count];
				if ( array != null )
				{
					Array.Copy( array, grown, array.Length );
				}
				array = grown;
			}
			Array.Copy( value, from, array, to, count );
			uniformValues[index] = array;
		}

		public void GetUniformValue( int index, out Matrix4 value )
		{
			value = GetValue<Matrix4>( index );
		}

		public void GetUniformValue( int index, out Vector3 value )
		{
			value = GetValue<Vector3>( index );
		}

		public void GetUniformValue( int index, out Vector4 value )
		{
			value = GetValue<Vector4>( index );
		}

		/// <summary>
		/// Copies count elements of the uniform array, starting at element from, into value[to ..].
		/// Elements never set read as zero.
		/// </summary>
		public void GetUniformValue( int index, Vector4[] value, int to, int from, int count )
		{
			CheckUniform( index );
			object stored;
			Vector4[] array = uniformValues.TryGetValue( index, out stored ) ? stored as Vector4[] : null;
			for ( int i = 0; i < count; i++ )
			{
				value[to + i] = ( array != null && from + i < array.Length ) ? array[from + i] : default( Vector4 );
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// An index of -1 (a uniform that FindUniform did not find) is ignored.
		/// </summary>
		private void SetValue( int index, object value )
		{
			if ( index < 0 )
			{
				return;
			}
			CheckUniform( index );
			uniformValues[index] = value;
		}

		private T GetValue<T>( int index ) where T : struct
		{
			CheckUniform( index );
			object stored;
			if ( uniformValues.TryGetValue( index, out stored ) && stored is T )
			{
				return (T)stored;
			}
			return default( T );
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
