/*
 * Contract for a manager of several browsers, each addressed by the integer id that `CreateNew`
 * returns. Most members take that id and mirror a member of `IWebBrowserControl` for that browser.
 * `Close` targets a single browser, while `Exit` takes no id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.WebBrowser.Communication
{
	public interface IWebBrowserManager
	{
		string Status { get; }

		int CreateNew();
		void Close(int id);
		void Exit();
		double GetZoomLevelPercent(int id);
		void SetZoomLevelPercent(int id, double value);
		IReadOnlyDictionary<string, string> GetLocalStorage(int id);
		void SetLocalStorage(int id, IReadOnlyDictionary<string, string> value);
		BrowserSecurityOptions GetSecurityOptions(int id);
		void SetSecurityOptions(int id, BrowserSecurityOptions value);
		void SetUserCameraAccess(int id, string host);
		IntPtr GetWindow(int id);
		void SetCredentials(int id, Credentials credentials);
		void PinServerCertificate(int id, string publicKey);
		void LoadPage(int id, string url);
		/// <summary>
		/// Returns the result directly, unlike the task-based `FindWebFrameAsync` on the control.
		/// </summary>
		string FindWebFrame(int id, string url, string frameUrlMatch);
		void ReloadPage(int id);
		void Abort(int id);
		Task<object> ExecuteScriptAsync(int id, string code);
		void ShowError(int id, string message, string caption);
		void ApplyTheme(int id, bool useDarkTheme);
		int GetCefPageError(int id);
	}
}
