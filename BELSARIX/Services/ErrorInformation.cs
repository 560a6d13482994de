/*
 * Error record serialized and posted by the analytics service. The exception constructor fills in
 * environment, application, severity "Error", local time and the exception details, leaving user,
 * page, address and the value-pair lists null.
 */
using System;
using System.Collections.Generic;

namespace BELSARIX.Services
{
	public class ErrorInformation
	{
		public string	 Environment { get; set; }
		public string	 Application { get; set; }
		public DateTime	Time			{ get; set; }
		public string	 Severity		{ get; set; }
		public string	 Area			{ get; set; }
		public string	 Page			{ get; set; }
		public string	 ImagePath	{ get; set; }
		public string	 User			{ get; set; }
		public string	 IPAddress	{ get; set; }
		public ExceptionInfo Exception { get; set; }

		public List<ValuePair> AdditionalInfo { get; set; }
		public List<ValuePair> ServerVariables { get; set; }
		public List<ValuePair> FormFields { get; set; }

		public ErrorInformation() { }

		public ErrorInformation(string environment, string application, Exception ex)
			: this()
		{
			Environment = environment;
			Application = application;
			Severity = "Error";
			Time = DateTime.Now;
			Exception = new ExceptionInfo(ex);
		}
	}
}
