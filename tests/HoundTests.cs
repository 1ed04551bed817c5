using System.IO;
using Hound;
using Hound.Content;
using Hound.Graphics;
using Sce.PlayStation.Core.Graphics;
using Xunit;

namespace Tests
{
	public class HoundTests
	{
		[Fact]
		public void EncryptStringRoundTripsWithThePassword()
		{
			Encryption.iterationCount = 5;
			string secret = Encryption.EncryptString("uid=12345", "AgEAGe");

			Assert.NotEqual("uid=12345", secret);
			Assert.Equal("uid=12345", Encryption.DecryptString(secret, "AgEAGe"));
		}

		[Fact]
		public void ContentManagerLoadsAPngAsATextureOfItsSize()
		{
			string path = Path.Combine(Path.GetTempPath(), "hound-content-test.png");
			System.IO.File.WriteAllBytes(path, Resource.GetBinary("Hound.assets.white.png"));
			var content = new ContentManager();

			var texture = content.Load<Texture2D>(path);

			Assert.Equal(4, texture.Width);
			Assert.Same(texture, content.Load<Texture2D>(path));
		}

		[Fact]
		public void RenderStateDepthFunctionReadsBackWhatWasSet()
		{
			var device = new GraphicsDevice();

			foreach (CompFunc func in new[] { CompFunc.Never, CompFunc.LessEqual, CompFunc.Always })
			{
				device.RenderState.ZFunc = func;
				Assert.Equal(func, device.RenderState.ZFunc);
			}
			device.RenderState.ZFunc = CompFunc.Always;
			Assert.Equal(DepthFuncMode.Always, device.Context.GetDepthFunc().Mode);
		}
	}
}
