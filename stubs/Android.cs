// Stand-in for the Android device that Unity's AndroidJavaClass/AndroidJavaObject reach: the game's activity
// (com.unity3d.player.UnityPlayer.currentActivity) with the calls the game makes. The Android ID is a stable id of
// this machine; the package's signature is this build's own, never the game's; showOffers stands for the ad
// offer wall, which credits nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public void Call(string methodName, params object[] args) => methods[methodName](args);
		public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)methods[methodName](args);
		public FieldType Get<FieldType>(string fieldName) => (FieldType)fields[fieldName];
		/// <summary>
		/// Static and instance fields share one table here, unlike Unity, which reads the Java
		/// class's static field.
		/// </summary>
		public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)fields[fieldName];

		// Releases the reference to the Java object: the wrapper answers no call after this.
		public void Dispose()
		{
			methods.Clear();
			fields.Clear();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			// Any other class name gets no fields, so GetStatic on it throws KeyNotFoundException.
			// Unity would reach that Java class instead.
			if (className == "com.unity3d.player.UnityPlayer") {
				fields["currentActivity"] = Activity();
			}
		}

		static AndroidJavaObject Activity()
		{
			AndroidJavaObject activity = new AndroidJavaObject();
			string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
			activity.methods["getAndroidID"] = args => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machine)), 0, 8).ToLowerInvariant();
			activity.methods["getPackageName"] = args => "moedance.standin";
			activity.methods["getPackageManager"] = args => PackageManager();
			activity.methods["showOffers"] = args => { Debug.Log("offer wall shown (stand-in: nothing is credited)"); return null; };
			return activity;
		}

		static AndroidJavaObject PackageManager()
		{
			AndroidJavaObject manager = new AndroidJavaObject();
			manager.methods["getPackageInfo"] = args => {
				// This build's certificate: the stand-in assembly's identity, hashed as Java's Arrays.hashCode(byte[]).
				int hash = 1;
				foreach (byte b in Encoding.UTF8.GetBytes(typeof(AndroidJavaObject).Assembly.FullName)) {
					hash = 31 * hash + (sbyte)b;
				}
				AndroidJavaObject signature = new AndroidJavaObject();
				signature.methods["hashCode"] = a => hash;
				AndroidJavaObject info = new AndroidJavaObject();
				info.fields["signatures"] = new[] { signature };
				return info;
			};
			return manager;
		}
	}
}
