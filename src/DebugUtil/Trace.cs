/*
 * Trace.Log passes text to LogWindow.Put only when logwindow is true. DebugLogWindow destroys its
 * own GameObject as soon as it wakes, and PutMessage does nothing.
 */
using UnityEngine;

namespace DebugUtil {
	public class DebugLogWindow : SingletonMonoBehaviour<DebugLogWindow> {
		public UnityEngine.UI.Text logBox;

		private int count = 0;
		private int total = 0;
		private string fullText = string.Empty;

		public void Awake() {
			Destroy(this.gameObject);
		}

		public void PutMessage (string message) {
		}

	}

	//--- Trace
	public static class Trace {
		public static void Log( string format, bool logwindow=false )
		{
			if(logwindow) {
				LogWindow.Put(format);
			}
		}
	}
	
	public static class LogWindow
	{
		public static void Put( string msg )
		{
		}
	}
}
