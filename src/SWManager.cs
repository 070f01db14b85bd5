/*
 * Wraps a native Steamworks helper library behind one shared SWManager, offering start-up and
 * shutdown, achievements and cloud file calls. Callers must call init first: it sets m_initCalled,
 * and the instance methods reach the native library only once that flag is set, otherwise
 * returning false or 0 or doing nothing. init runs an optional restart check, optional CEG setup
 * and the native Init in that order, stopping at the first step that fails. shutdown calls the
 * native Shutdown and then ends CEG if init started it.
 */
namespace SteamWorksWrapper
{
    using System;
    using System.Runtime.InteropServices;

    public class SWManager
    {
        // Singleton pattern
        public static SWManager instance()
        {
            return m_instance;
        }

        // Singleton pattern
        private static SWManager m_instance = new SWManager();

        public bool init(bool launchSteam, bool doInitCEG, int appId)
        {
            // Set before any native call, so the guarded methods and shutdown become active even
            // when init returns false.
            m_initCalled = true;

            bool bInitDone = true;

            // if Steam isn't running, then init the Framework
            if (!SteamSDKWrapper_IsSteamInited())
            {
                if (bInitDone)
                {
                    if (launchSteam)
                    {
                        // A true result from the native restart check makes bInitDone false, so
                        // CEG setup and Init are both skipped and init returns false.
                        bInitDone = !SteamSDKWrapper_RestartAppIfNecessary(appId);
                    }
                }

                if (bInitDone)
                {
                    if (doInitCEG)
                    {
                        // Recording success here lets shutdown call TermCEGLibrary later; a failed
                        // CEG init stops the sequence before the native Init.
                        m_cegInited = SteamSDKWrapper_InitCEGLibrary();
                        bInitDone = m_cegInited;
                    }
                }

                if (bInitDone)
                {
                    bInitDone = SteamSDKWrapper_Init();
                }
            }

            // Example: with Steam already initialized the whole block is skipped and true is
            // returned; with launchSteam true and the restart check returning false, CEG (if
            // asked) and then Init decide the result.
            return bInitDone;
        }

        public bool initCEGLibrary()
        {
            if (m_initCalled)
            {
                // Does not set m_cegInited, so shutdown will not end a CEG library started through
                // this method.
                return SteamSDKWrapper_InitCEGLibrary();
            }
            return false;
        }

        public void shutdown()
        {
            if (m_initCalled)
            {
                SteamSDKWrapper_Shutdown();
                // The flag is cleared before the native terminate call, so a second shutdown does
                // not end CEG again.
                if (m_cegInited)
                {
                    m_cegInited = false;
                    SteamSDKWrapper_TermCEGLibrary();
                }
            }
        }

        public bool unlockAchievement(String achievementName)
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_UnlockAchievement(achievementName);
            }
            return false;
        }

        public bool isAchievementUnlocked(String achievementName)
        {
            if (m_initCalled)
            {
                // Starts false so the method returns false unless the native call writes true
                // through the ref argument; the native return value is not used.
                bool isAchieved = false;
                SteamSDKWrapper_IsAchievementUnlocked(achievementName, ref isAchieved);
                return isAchieved;
            }
            return false;
        }

        public bool isInited()
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_IsSteamInited();
            }
            return false;
        }

        /// <summary>
        /// Only stores the user's choice; isSteamCloudEnabled asks the native library and does not
        /// look at this flag.
        /// </summary>
        public bool userEnabledCloudOption()
        {
            return m_userEnabledCloudOption;
        }

        public void setUserCloudOption(bool enableCloud)
        {
            m_userEnabledCloudOption = enableCloud;
        }

        public bool isSteamCloudEnabled()
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_IsCloudEnabled();
            }
            return false;
        }

        public bool writeToCloud(String filename, byte[] data, int size)
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_WriteFile(filename, data, size);
            }
            return false;
        }

        /// <summary>
        /// The byte array is handed to the native side as a buffer of size bytes; a 0 result also
        /// comes back when init was never called.
        /// </summary>
        public int readFromCloud(String filename, byte[] data, int size)
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_ReadFile(filename, data, size);
            }
            return 0;
        }

        public long getCloudTimestamp(String filename)
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_GetTimestamp(filename);
            }
            return 0;
        }

        public int getCloudFileSize(string fileName)
        {
            if (m_initCalled)
            {
                return SteamSDKWrapper_GetFileSize(fileName);
            }
            return 0;
        }

        /// <summary>
        /// Copies the native ANSI string into a managed string; unlike the instance methods it does
        /// not check m_initCalled.
        /// </summary>
        public static String SteamSDKWrapper_GetUserDataFolder() // Had to encapsulate this so it returns a String
        {
            return Marshal.PtrToStringAnsi(INTERNAL_GetUserDataFolder());
        }

#region private

#region DLL declarations
        /// <summary>
        /// Every import below names this DLL, which must be loadable at run time for any of them to
        /// work.
        /// </summary>
        const string NativeWrapperLib = "SteamWorksNativeWrapper.dll";

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_IsSteamInited();

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_RestartAppIfNecessary(int appId);

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_InitCEGLibrary();

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_TermCEGLibrary();

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_Init();

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_Shutdown();

        // Achievements
        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_UnlockAchievement(string achievementName);

        /// <summary>
        /// The answer comes back through the ref bool rather than through the return value.
        /// </summary>
        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SteamSDKWrapper_IsAchievementUnlocked(string achievementName, ref bool achieved);

        // Cloud 
        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SteamSDKWrapper_IsCloudEnabled();

        /// <summary>
        /// File names are marshaled explicitly as null-terminated ANSI strings.
        /// </summary>
        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SteamSDKWrapper_GetFileSize([In][MarshalAs(UnmanagedType.LPStr)] string fileName);

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SteamSDKWrapper_WriteFile([In][MarshalAs(UnmanagedType.LPStr)] string fileName, byte[] pData, int byteCount);

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SteamSDKWrapper_ReadFile([In][MarshalAs(UnmanagedType.LPStr)] string fileName, byte[] pData, int byteCount);

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SteamSDKWrapper_DeleteFile([In][MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// EntryPoint maps the native function to a different managed name so the public wrapper
        /// above can keep the native name and return a String.
        /// </summary>
        [DllImport(NativeWrapperLib, EntryPoint = "SteamSDKWrapper_GetUserDataFolder", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr INTERNAL_GetUserDataFolder();

        [DllImport(NativeWrapperLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 SteamSDKWrapper_GetTimestamp([In][MarshalAs(UnmanagedType.LPStr)] string fileName);
#endregion

        private bool m_cegInited = false;
        /// <summary>
        /// Once set it stays true, including after shutdown.
        /// </summary>
        private bool m_initCalled = false;
        private bool m_userEnabledCloudOption = false;
#endregion
    }
}
