/*
 * Coroutine steps that a caller polls through Wait, which returns true while work is pending and
 * false once done. The first Wait call starts the work. WaitForLoad reads a whole file on a thread
 * or the thread pool. The texture and audio steps build their objects from those bytes, or from an
 * ImageAsset. WaitForHttp sends its request on the first poll and finishes when a success or
 * failure event arrives.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;
using Hound.Audio;
using Hound.Network;

using System.Threading;

namespace Hound.Sequence{
    public class WaitForLoad:ICoroutine {
        public string Path { get; protected set; }
        public byte[] Binary { get; protected set; }
        
        /// <summary>
        /// 0 means not started, 1 means reading and 2 means finished.
        /// </summary>
        int mode;
        
        bool threadpool;
        Thread thread;
        
        public WaitForLoad (string path, bool viaThreadPool = true) {
            Path = path;
            mode = 0;
            threadpool = viaThreadPool;
        }
        
        /// <summary>
        /// The first call starts the read and returns true; Binary can be used only after Wait
        /// returns false.
        /// </summary>
        public virtual bool Wait() {
            if (mode == 2) {
                return false;
            }

            if (mode == 0) {
                mode = 1;
                
                // When viaThreadPool is false, a dedicated thread does the read.
                if (!threadpool) {
                    thread = new Thread (new ThreadStart (delegate {
                        using (var f = new File(this.Path, System.IO.FileMode.Open)) {
                            Binary = new byte[f.Length];
                            // The whole file is read with one Read call sized to its length.
                            f.Read(Binary, Binary.Length);
                        }
                        thread = null;
                        mode = 2;
                    }));
                    thread.Start();
                } else {
                    ThreadPool.QueueUserWorkItem (new WaitCallback (state => {
                        using (var f = new File(this.Path, System.IO.FileMode.Open)) {
                            Binary = new byte[f.Length];
                            f.Read(Binary, Binary.Length);
                        }
                        mode = 2;
                    }));
                }
            }
            
            return true;
        }
    }
    
    public class WaitForLoadTexture:ICoroutine {
        public string Path { get; protected set; }
        public Texture2D Texture { get; protected set; }
        
        WaitForLoad loader;
        ImageAsset image;
        
        public WaitForLoadTexture (string path, bool viaImageAsset = true) {
            Path = path;
            if (viaImageAsset) {
                image = new ImageAsset(path, true);
            } else {
                loader = new WaitForLoad(path, true);
            }
        }
        
        public virtual bool Wait() {
            if (Texture != null) {
                return false;
            }
            
            if (this.loader != null) {
                if (!this.loader.Wait()) {
                    // Built from the file bytes once the loader reports done; the loader is then
                    // dropped.
                    Texture = new Texture2D(this.loader.Binary, false);
                    this.loader = null;
                }
            } else
            if (image != null) {
                // Polling continues while CloneTexture returns null; once a texture exists, the
                // asset is released.
                Texture = image.CloneTexture();
                if (Texture != null) {
                    image.UnloadFromCache();
                    image.Dispose();
                    image = null;
                }
            }

            return true;
        }
    }

    public class WaitForLoadImageAsset:ICoroutine {
        public string Path { get; protected set; }
        public ImageAsset Image { get; protected set; }

        ImageAsset image;
        public WaitForLoadImageAsset (string path)
        {
            Path = path;
            image = new ImageAsset(path, true);
        }
        
        public virtual bool Wait() {
            // Done only after the asset has been handed over and reports Ready.
            if(Image != null &&  Image.Ready )
            {
                return false;
            }
            
            if (image != null) {
                if (image.Ready) {
                    Image = image;
                    image = null;
                }
            }

            return true;
        }        
        
    }
    
    public class WaitForLoadAudio:ICoroutine {
        public string Path { get; protected set; }

        public AudioPlayer Audio { get; protected set; }

        WaitForLoad loader;
        public WaitForLoadAudio (string path)
        {
            Path = path;
            loader = new WaitForLoad(path, true);
        }
        
        public virtual bool Wait() {
            if (Audio != null) {
                return false;
            }
            
            if (this.loader != null) {
                if (!this.loader.Wait()) {
                    Audio = new AudioPlayer();
                    // The exact, case-sensitive extension ".mp3" selects MP3; anything else,
                    // including ".MP3", is loaded as ATRAC.
                    Audio.Type = System.IO.Path.GetExtension(Path) == ".mp3" ? AudioType.MP3 : AudioType.ATRAC;
                    Audio.Load(this.loader.Binary);
                    this.loader = null;
                }
            }

            return true;
        }        
    }
    
    public class WaitForHttp:ICoroutine {
        public HttpEventArgs Result { get; protected set; }
        
        Http http;
        string url;
        byte[] post;
        int mode;
        public WaitForHttp (string url):this(url, null) {
        }
        
        public WaitForHttp (string url, byte[] post) {
            http = new Http(true);
            
            this.url = url;
            this.post = post;
             
            mode = 0;
            
            // Success and failure both store their event args and end the wait, so the caller must
            // inspect Result to tell them apart.
            http.Succeeded += delegate(object sender, HttpEventArgs e) {
                Result = e;
                mode = 2;
            };
            http.Failed += delegate(object sender, HttpEventArgs e) {
                Result = e;
                mode = 2;
            };
        }
        
        public virtual bool Wait() {
            if (mode == 0) {
                mode = 1;
                // A non-null body sends a POST; otherwise a GET.
                if (post!=null) {
                    http.Post(url, post);
                } else {
                    http.Get(url);
                }
            }
            // Stays true until one of the event handlers sets mode to 2.
            return mode != 2;
        }
    }
    
    
}
