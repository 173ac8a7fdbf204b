namespace lanleDex.Playback.Viewer
{
	using System;
	
	
	/// <summary>
	/// Provides data for the ControlException event.
	/// </summary>
	public class ControlExceptionEventArgs : EventArgs {
		
		/// <summary>
		/// The exception that triggers the ControlException event.
		/// </summary>
		public readonly Exception Exception;
		
		/// <summary>
		/// Internal, so only this assembly can raise the event; handlers just read Exception.
		/// </summary>
		internal ControlExceptionEventArgs(Exception exception) {
			Exception = exception;
		}
	}
}
