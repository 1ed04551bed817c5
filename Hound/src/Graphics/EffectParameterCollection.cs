/*
 * Name-to-parameter lookup for an Effect's uniforms, filled by the Effect constructor and
 * enumerable over its parameters.
 */
using System.Collections;
using System.Collections.Generic;

namespace Hound.Graphics
{
	public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
	{
		private Dictionary<string, EffectParameter> effectParameters = new Dictionary<string, EffectParameter>();

		public EffectParameter this[string name]
		{
			get
			{
				// An unknown name yields null rather than an exception, so callers must check the
				// result before calling SetValue on it.
				if ( effectParameters.ContainsKey( name ) )
				{
					return effectParameters[name];
				}
				else
				{ 
					return null;
				}
			}
		}

		public void AddEffectParameter( string name, EffectParameter effectParameter )
		{
			effectParameters.Add( name, effectParameter );
		}

		public IEnumerator<EffectParameter> GetEnumerator()
		{
			return effectParameters.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
