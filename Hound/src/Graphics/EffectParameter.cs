/*
 * Writes values into one uniform of an Effect's shader program, identified by the index assigned
 * when the Effect enumerated its uniforms.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace Hound.Graphics
{
	public class EffectParameter
	{
		private Effect effect;
		private int index;
		
		public EffectParameter( Effect effect, int index )
		{
			this.effect = effect;
			this.index = index;
		}

		public void SetValue( Vector3 value )
		{
			effect.ShaderProgram.SetUniformValue( index, ref value );
		}

		public void SetValue( Vector4 value )
		{
			effect.ShaderProgram.SetUniformValue( index, ref value );
		}

		public void SetValue( Matrix4 value )
		{
			effect.ShaderProgram.SetUniformValue( index, ref value );
		}
		/// <summary>
		/// Sends every element of the array; the overload below sends only count elements from the
		/// array's start, for arrays larger than the data in use.
		/// </summary>
		public void SetValue( Vector4[] value )
		{
			effect.ShaderProgram.SetUniformValue( index, value, 0, 0, value.Length );
		}
		public void SetValue( Vector4[] value, int count )
		{
			effect.ShaderProgram.SetUniformValue( index, value, 0, 0, count );
		}
	}
}
