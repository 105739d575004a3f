/*
 * Carries a list-fetch completion callback, fixed at construction, and a settable flag recording
 * whether the fetch finished synchronously.
 */
using OblaVo.CommonInterfaces;
using OblaVo.CSLAUtils.SessionExceptions;

namespace OblaVo.CSLAUtils.Session
{
	public class GetListArgs
	{
		/// <summary>
		/// Stays false until a caller sets it; this type never sets it itself.
		/// </summary>
		bool mCompletedSynchronously;
		ListFetchedEventHandler mCompleteCallback;

		public GetListArgs(ListFetchedEventHandler completeCallback)
		{
			mCompleteCallback = completeCallback;
		}

		public bool CompletedSynchronously
		{
			get { return mCompletedSynchronously; }
			set { mCompletedSynchronously = value; }
		}

		public ListFetchedEventHandler CompleteCallback
		{
			get { return mCompleteCallback; }
		}
	}
}
