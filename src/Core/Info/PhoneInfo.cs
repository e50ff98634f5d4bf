/*
 * Static device helpers: a low-memory flag and an identifier built from the Android ID with a
 * fixed game suffix.
 */
using System;
using System.Security.Cryptography;

using Android.App;
using Android.Content;

namespace VALLALIN.Core.Info
{
    public class PhoneInfo
    {
        /// <summary>
        /// Appended to every value ANID returns, whether it comes from the Android ID or a new
        /// GUID.
        /// </summary>
        private static string gamePraefix = ":VALLALIN";

        public static bool IsLowMemoryDevice
        {
            get
            {
                try
                {
                    return true;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// gibt die Android-Geräte-ID zurück oder eine GUID sollte es die ID nicht geben.
        /// </summary>
        public static string ANID
        {
            get
            {
                string hex;

                try
                {
                    string android_id = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, "android_id");

                    // A missing or empty Android ID falls back to a fresh GUID, so the result then
                    // differs on each read.
                    if (android_id == null || android_id == "")
                    {
                        Guid g = new Guid();
                        g = System.Guid.NewGuid();
                        string strDeviceID = g.ToString();
                        hex = strDeviceID + gamePraefix;
                    }
                    else
                    {
                        hex = android_id + gamePraefix;
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the setting also falls back to a new random GUID
                    // with the suffix.
                    hex = System.Guid.NewGuid().ToString() + gamePraefix;
                }


                return hex;
            }
        }
    }
}
