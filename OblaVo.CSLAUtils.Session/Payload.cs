/*
 * Carries one serializable request and its outcome: the method name, callback target, agent
 * identifier and request data are fixed at construction, while results and failure details are
 * filled in afterwards and can be reset with ClearResults.
 */
using System;

namespace OblaVo.CSLAUtils.Session
{
	[Serializable]
	public class Payload
	{
		/// <summary>
		/// A fresh identifier is generated per instance and is not touched by ClearResults, so it
		/// stays fixed across reuse.
		/// </summary>
		private Guid payloadGuid = Guid.NewGuid();
		private Guid agentGuid = Guid.Empty;
		private string methodToExecute;
		private string resultCallbackTarget;
		private Exception failureReason;
		private bool commandFailed = false;
		/// <summary>
		/// Objects to be sent.
		/// </summary>
		private object requestData;
		/// <summary>
		/// Resultant objects to be returned.
		/// </summary>
		private object results;


		public Payload(string methodToExecute, Guid serviceAgentGuid , string resultCallbackTarget, object dataToSend)
		{
			this.methodToExecute = methodToExecute;
			this.resultCallbackTarget = resultCallbackTarget;
			this.requestData = dataToSend;
			this.agentGuid = serviceAgentGuid;
		}

		public string MethodToExecute
		{
			get
			{
				return this.methodToExecute;
			}
		}

		public string ResultCallbackTarget
		{
			get
			{
				return this.resultCallbackTarget;
			}
		}

		public Guid PayloadGuid
		{
			get
			{
				return this.payloadGuid;
			}
		}

		public Guid ServiceAgentGuid
		{
			get
			{
				return this.agentGuid;
			}
		}

		public object RequestData
		{
			get
			{
				return this.requestData;
			}
		}

		public object Results
		{
			get
			{
				return results;
			}
			set
			{
				results = value;
			}
		}

		public System.Exception FailureReason
		{
			get
			{
				return failureReason;
			}
			set
			{
				failureReason = value;
			}
		}

		/// <summary>
		/// Only RecordFailure marks a failure; assigning FailureReason directly leaves Success
		/// true.
		/// </summary>
		public bool Success
		{
			get
			{
				return !this.commandFailed;
			}
		}

		public void RecordFailure(Exception e)
		{
			commandFailed = true;
			failureReason = e;
		}

		/// <summary>
		/// Resets outcome fields only; request data, method name and identifiers are kept.
		/// </summary>
		public void ClearResults()
		{
			failureReason = null;
			commandFailed = false;
			results = null;
		}
	}
}
