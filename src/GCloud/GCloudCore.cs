/*
 * Wraps the gcloudcore native library behind one lazily created object whose methods forward
 * straight to Cdecl native entry points. Initialize has to run first: it sets the game id, starts
 * the core, then starts plugins. A static flag makes later Initialize calls return 0 without
 * touching native code. The other methods pass logging, remote configuration and user settings
 * through unchanged and return the native result where there is one.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace GCloud
{
    public class GCloudCore
    {
        /// <summary>
        /// Created on the first read of Instance; the private constructor leaves this as the only
        /// way to get an object.
        /// </summary>
        static GCloudCore instance = null;
        public static GCloudCore Instance{
            get{
                if (instance == null)
                {
                    instance = new GCloudCore ();
                }
                return instance;
            }
        }

        /// <summary>
        /// Initialize calls this with a null buffer and zero size, and returns its int result.
        /// </summary>
        [DllImport("gcloudcore", EntryPoint = "gcloudcore_init", CallingConvention = CallingConvention.Cdecl)]
        private static extern int gcloudcore_init (byte[] buff, int size);
		
		[DllImport("gcloudcore", EntryPoint = "GCloudCore_SetABaseLogLevel", CallingConvention = CallingConvention.Cdecl)]
		private static extern void GCloudCore_SetABaseLogLevel(int level);
		
		[DllImport("gcloudcore", EntryPoint = "GCloudCore_SetABaseLogMode", CallingConvention = CallingConvention.Cdecl)]
		private static extern void GCloudCore_SetABaseLogMode(int mode);
       
		[DllImport("gcloudcore", EntryPoint = "gcloudcore_releaseInstance", CallingConvention = CallingConvention.Cdecl)]
		private static extern void gcloudcore_releaseInstance();
		
		/// <summary>
		/// String arguments in these imports are marshalled as null-terminated ANSI copies for the
		/// native call.
		/// </summary>
		[DllImport("gcloudcore", EntryPoint = "gcloudcore_configure_seturl", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool gcloudcore_configure_seturl([MarshalAs(UnmanagedType.LPStr)]string url);
		
		[DllImport("gcloudcore", EntryPoint = "gcloudcore_configure_clear", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool gcloudcore_configure_clear();
		
		[DllImport("gcloudcore", EntryPoint = "gcloudcore_setUserInfo", CallingConvention = CallingConvention.Cdecl)]
		private static extern void gcloudcore_setUserInfo([MarshalAs(UnmanagedType.LPStr)]string channelid, [MarshalAs(UnmanagedType.LPStr)]string openid);
		
		[DllImport("gcloudcore", EntryPoint = "GetABasePluginManger", CallingConvention = CallingConvention.Cdecl)]
		private static extern long GetABasePluginManger();
		
		[DllImport("gcloudcore", EntryPoint = "ABasePluginManagerRegPlugin", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool ABasePluginManagerRegPlugin (long pluginPtr);
		
		[DllImport("gcloudcore", EntryPoint = "gcloudcore_set_gameid", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool gcloudcore_set_gameid ([MarshalAs(UnmanagedType.LPStr)]string gameid);

		[DllImport("gcloudcore", EntryPoint = "gcloudcore_plugin_startup", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool gcloudcore_plugin_startup ();


		private GCloudCore ()
		{
		}

		/// <summary>
		/// Static, so every caller shares it, and it stays true for the life of the process once
		/// Initialize has run.
		/// </summary>
		public static bool hasInit = false;
		public int Initialize(){
			if (hasInit) {
				return 0;
			}
            // The game id is set before init so the core starts with it; plugin startup follows
            // init, and its bool result is not kept.
            gcloudcore_set_gameid("YOUR_GAME_ID");
			int ret = gcloudcore_init (null, 0);
			gcloudcore_plugin_startup();
			hasInit = true;
			return ret;
		}

		public void SetLogLevel(int level){
			GCloudCore_SetABaseLogLevel(level);
		}

		public void SetLogMode(int mode){
			GCloudCore_SetABaseLogMode(mode);
		}

		public bool SetRemoteConfigUrl (string url)
		{
			return gcloudcore_configure_seturl (url);
		}

		public bool ClearRemoteConfigCache(){
			return gcloudcore_configure_clear();
		}

		public void SetUserInfo (string channelid, string openid)
		{
			gcloudcore_setUserInfo (channelid, openid);
		}

		/// <summary>
		/// Only frees the native core; hasInit stays true, so a later Initialize returns 0 and does
		/// not start the core again.
		/// </summary>
		public void OnApplicationQuit(){
            Debug.Log("GCloudCore OnApplicationQuit");
            gcloudcore_releaseInstance();
		}
    }
}
