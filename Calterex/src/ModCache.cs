/*
 * Caches mod images so each one is loaded only once per key. Each Load method packs a type tag (0
 * for icon, 1 for changes, 2 for image) with the server kind and id into one int key. On a hit it
 * returns the cached ImageAsset; on a miss it loads the asset through scene.Data().Mods and stores
 * it. Unload hands every cached asset back through Mods.Unload and empties the cache.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Calterex
{
	public class ModCache
	{
		private Dictionary<int, ImageAsset> m_Cache;
		public ModCache()
		{
			m_Cache = new Dictionary<int, ImageAsset>();
		}
		public ImageAsset LoadIcon( SceneBase scene, int serverkind, int serverid )
		{
			int key = mapkey(0, serverkind, serverid);
			ImageAsset ret;
			if(!m_Cache.TryGetValue(key, out ret))
			{
				ret = scene.Data().Mods.LoadIcon(scene.Main(), serverkind, serverid);
				m_Cache.Add(key, ret);
			}
			return ret;
		}
		public ImageAsset LoadChanges( SceneBase scene, int serverkind, int serverid )
		{
			int key = mapkey(1, serverkind, serverid);
			ImageAsset ret;
			if(!m_Cache.TryGetValue(key, out ret))
			{
				ret = scene.Data().Mods.LoadChanges(scene.Main(), serverkind, serverid);
				m_Cache.Add(key, ret);
			}
			return ret;
		}
		public ImageAsset LoadImage( SceneBase scene, int serverkind, int serverid )
		{
			int key = mapkey(2, serverkind, serverid);
			ImageAsset ret;
			if(!m_Cache.TryGetValue(key, out ret))
			{
				ret = scene.Data().Mods.LoadImage(scene.Main(), serverkind, serverid);
				m_Cache.Add(key, ret);
			}
			return ret;
		}
		public bool Unload( SceneBase scene )
		{
			int r = m_Cache.Count;
			foreach(KeyValuePair<int, ImageAsset> v in m_Cache)
			{
				scene.Data().Mods.Unload(scene.Main(), v.Value);
			}
			m_Cache.Clear();
			// The count is read before Clear, so the result says whether anything was released.
			return r > 0;
		}
		private int mapkey(int type, int serverkind, int serverid)
		{
			// Type goes in bits 24 and up, serverkind in bits 12 to 23 and serverid in the low 12
			// bits. Keys stay distinct only while serverkind and serverid are below 4096. Example:
			// type 2, kind 3, id 5 gives 33554432 + 12288 + 5 = 33566725.
			return (type<<24) | (serverkind<<12) | serverid;
		}
	}
}
