/*
 * Wraps a compiled shader program and exposes each of its uniforms by name. The constructor asks
 * the program for every uniform index and registers an EffectParameter for it; Begin binds the
 * program on the device's context for drawing, and End unbinds it by setting null.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace Hound.Graphics
{


	public class Effect : IDisposable
	{
		public ShaderProgram ShaderProgram
		{
			get { return shaderProgram; }
		}
		public EffectParameterCollection Parameters
		{
			get { return parameters; }
		}
		private GraphicsDevice graphicsDevice;
		private ShaderProgram shaderProgram;
		private Dictionary<int, string> uniformBinds = new Dictionary<int, string>();
		private EffectParameterCollection parameters = new EffectParameterCollection();
		
		public Effect( GraphicsDevice graphicsDevice, byte[] effectCode )
		{
			this.graphicsDevice = graphicsDevice;
			this.shaderProgram = new ShaderProgram( effectCode );
			// Parameters are looked up by the uniform's name but write by index; a duplicate name
			// would make the collection's Add throw.
			for( int i = 0; i < shaderProgram.UniformCount; ++i )
			{
				string name = shaderProgram.GetUniformName( i );
				EffectParameter effectParameter = new EffectParameter( this, i );
				parameters.AddEffectParameter( name, effectParameter );
			}
		}
		public virtual void Dispose()
		{
			shaderProgram.Dispose();
		}
		public void Begin()
		{
			graphicsDevice.Context.SetShaderProgram( shaderProgram );
		}

		public void End()
		{
			graphicsDevice.Context.SetShaderProgram( null );
		}
	}
}
