using System;
using System.Collections;

namespace OblaVo.CommonInterfaces
{
	/// <summary>
	/// The paging protocol between a paged data portal fetch and its caller: the fetch hands each page
	/// to NextPage, which may cancel the rest, and reports the end through Complete.
	/// </summary>
	public interface IDataFetchFeedback
	{
		/// <summary>
		/// The number of objects the caller wants in each page.
		/// </summary>
		int PageSize { get; }

		void NextPage(IList list, int progressValue, ref bool cancelled);

		void Complete(object result, bool cancelled, Exception error);
	}
}
