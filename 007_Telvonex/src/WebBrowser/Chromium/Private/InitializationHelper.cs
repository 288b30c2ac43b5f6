/*
 * Initializes CEF once per process for a single cache path and shuts it down for good. The state
 * lives in two static fields. `Init` refuses to run after a shutdown. If CEF is already up with a
 * different cache path, `Init` shuts it down and throws. Otherwise it calls `LoadApp` while a
 * temporary resolver loads CefSharp assemblies from the x64 or x86 subfolder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using CefSharp;
using CefSharp.WinForms;
using Settings = Telvonex.OptimizerCommon.Settings;

namespace Telvonex.WebBrowser.Chromium.Private
{
	[Localizable(false)]
	internal class InitializationHelper
	{
		#region static members

		private static string currentCachePath;
		private static bool isShutdown;

		public static void Init(string cachePath, string cefLibLocation = null)
		{
			if (isShutdown)
				throw new InvalidOperationException("Chromium is shutdown. Application restart required.");

			// Example: `Init("A")` then `Init("B")` calls `Close`, which sets `isShutdown`, and
			// throws, so a later `Init("A")` throws as well. Calling `Init("A")` twice only
			// repeats the final check.
			if ( Cef.IsInitialized == true && cachePath != currentCachePath)
			{
				Close();
				throw new InvalidOperationException(@"Cannot change cache path once initialized");
			}

			if (Cef.IsInitialized != true)
			{
				// The resolver is attached only while `LoadApp` runs, and it is removed
				// afterwards.
				AppDomain.CurrentDomain.AssemblyResolve += Resolver;
				LoadApp(cachePath, cefLibLocation);
				currentCachePath = cachePath;
				AppDomain.CurrentDomain.AssemblyResolve -= Resolver;
			}

			if (Cef.IsInitialized != true)
				throw new InvalidOperationException(@"CEF is not truly initialized");
		}

		public static void Close()
		{
			if (Cef.IsInitialized != true)
				return;
			Cef.Shutdown();
			isShutdown = true;
			Log.Debug("CEF shutdown");
		}
		#endregion

		#region private methods

		/// <summary>
		/// Keeping `LoadApp` out of `Init` means the JIT loads the CefSharp types it references
		/// only when it runs, after `Resolver` is hooked up.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LoadApp(string cachePath, string cefLibLocation = null)
		{
			var settings = new CefSettings
			{
				PersistSessionCookies = true,
				CachePath = cachePath
			};

			settings.CefCommandLineArgs.Add("do-not-de-elevate");

			if (Settings.WebBrowserRemoteDebuggingEnabled)
			{
				var port = Settings.WebBrowserRemoteDebuggingPort;
				settings.RemoteDebuggingPort = port;
				Log.Info("CEF remote debugging enabled on configured port: " + port);
			}

			// When no location is given, the directory of this assembly is searched for the
			// subprocess.
			if (string.IsNullOrEmpty(cefLibLocation))
				cefLibLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			settings.BrowserSubprocessPath = Path.Combine(cefLibLocation, "CefSharp.BrowserSubprocess.exe");

			if (!File.Exists(settings.BrowserSubprocessPath))
				throw new Exception("Cannot find browser subprocess: " + settings.BrowserSubprocessPath);

			// A false result from `Cef.Initialize` is reported as a relaunch exception.
			if (!Cef.Initialize(settings, false, new CustomBrowserProcessHandler()))
				throw new CefRelaunchException("Cannot run multiple instances of CEF browser with same cache path");
		}

		private static Assembly Resolver(object sender, ResolveEventArgs args)
		{
			if (!args.Name.StartsWith("CefSharp"))
				return null;

			// Example: "CefSharp.Core, Version=…" becomes "CefSharp.Core.dll", looked up in
			// `ApplicationBase\x64` in a 64-bit process. A missing file returns null, which leaves
			// resolution to other handlers.
			var module = args.Name.Split(new[] { ',' }, 2)[0] + ".dll";
			var assemblyPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", module);
			return File.Exists(assemblyPath) ? Assembly.LoadFile(assemblyPath) : null;
		}
		#endregion
	}
}
