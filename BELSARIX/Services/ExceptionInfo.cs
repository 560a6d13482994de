/*
 * Turns an exception into a plain object tree holding its type name, message, stack trace,
 * HResult, source, target site and Data entries as string pairs, nesting the same for each inner
 * exception.
 */
using System;
using System.Collections.Generic;

namespace BELSARIX.Services
{
	public class ExceptionInfo
	{
		public string Message { get; set; }
		public string StackTrace { get; set; }
		public int HResult { get; set; }
		public string Source { get; set; }
		public string TargetSite { get; set; }
		public string ExceptionType { get; set; }
		public List<ValuePair> ExceptionData { get; set; }
		public ExceptionInfo InnerException { get; set; }

		/// <summary>
		/// Builds the whole inner exception chain one level at a time.
		/// </summary>
		public ExceptionInfo(Exception ex)
		{
			if (ex == null)
				throw new ArgumentNullException("ex");

			ExceptionType = ex.GetType().FullName;
			Message = ex.Message;
			StackTrace = ex.StackTrace;
			HResult = ex.HResult;
			Source = ex.Source;
			TargetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : null;

			ExceptionData = new List<ValuePair>();
			foreach (var item in ex.Data.Keys)
			{
				// A null Data value gives a null Value rather than throwing, while every key goes
				// through ToString.
				ExceptionData.Add(new ValuePair() { Name = item.ToString(), Value = ex.Data[item]?.ToString() });
			}

			// Recursion stops at the innermost exception, which keeps a null InnerException.
			if (ex.InnerException != null)
				InnerException = new ExceptionInfo(ex.InnerException);
		}
	}

	public class ValuePair
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
