// Stand-in for the Welririx platform: the result of an operation (success or failure, code, severity, message).
using System;

namespace Welririx.Core
{
	/// <summary>From the mildest to the worst; several names stand for one level, as the platform's callers spell them.</summary>
	public enum ResultSeverity
	{
		Success = 0,
		Info = 1,
		Warning = 2,
		Confirm = 3,
		Error = 4,
		ERROR = Error,
		ERR = Error,
		Fail = Error,
		Failed = Error,
		Severe = 5,
		Critical = 6,
		Fatal = 7,
		Abort = 8
	}

	/// <summary>Codes of the application's results, as its applets name them.</summary>
	public enum AppErrorCodes : long
	{
		NotFound = 6010,
		DBInvalidConcurrency = 6012,
		ArgumentsInvalidCount = 6020
	}

	/// <summary>Codes of the platform's own results.</summary>
	public static class ErrorCode
	{
		public const long UnknownProblem = 100;
	}

	public enum GenericCoreResults : long
	{
		E_AccessDenied = 2934003
	}

	/// <summary>A failed result thrown as an exception.</summary>
	public class ResultException : Exception
	{
		public ResultException(string message, Result result)
			: base(message + (result == null ? "" : " " + result.Description))
		{
			Result = result;
		}

		public Result Result { get; private set; }
	}

	public class Result
	{
		#region Private Declarations
		private const long m_NoDataFoundCode = 1;
		private readonly long m_Code;
		private readonly ResultSeverity m_Severity;
		private readonly string m_Description;
		private readonly bool m_NoDataFound;
		private static readonly Result m_NoData = new Result(m_NoDataFoundCode, ResultSeverity.Success, "", true);
		#endregion

		#region Constructors
		public Result()
			: this(0, ResultSeverity.Success, "", false)
		{
		}
		public Result(long code, ResultSeverity severity, string description)
			: this(code, severity, description, false)
		{
		}

		public Result(long code, ResultSeverity severity, string description, Exception exception)
			: this(code, severity, exception == null ? description : description + " " + exception.Message, false)
		{
		}

		/// <summary>A result about one control or grid of the view.</summary>
		public Result(long code, ResultSeverity severity, string description, string controlId)
			: this(code, severity, description, false)
		{
		}

		public Result(object source, long code, ResultSeverity severity, string description)
			: this(code, severity, description, false)
		{
		}

		private Result(long code, ResultSeverity severity, string description, bool noDataFound)
		{
			m_Code = code;
			m_Severity = severity;
			m_Description = description == null ? "" : description;
			m_NoDataFound = noDataFound;
		}
		#endregion

		#region Public Properties
		public static Result Success
		{
			get { return new Result(0, ResultSeverity.Success, ""); }
		}

		/// <summary>A success that found nothing: one object, as callers compare to it by reference.</summary>
		public static Result NoDataFound
		{
			get { return m_NoData; }
		}

		public long Code
		{
			get { return m_Code; }
		}

		public ResultSeverity Severity
		{
			get { return m_Severity; }
		}

		public string Description
		{
			get { return m_Description; }
		}

		/// <summary>Below Error, except an Info or Warning with a code: the module refuses with those.</summary>
		public bool IsSuccess
		{
			get { return m_Severity < ResultSeverity.Error && (m_Code == 0 || (m_Severity != ResultSeverity.Info && m_Severity != ResultSeverity.Warning)); }
		}

		public bool HasFailed
		{
			get { return !IsSuccess; }
		}

		public bool IsNoDataFound
		{
			get { return m_NoDataFound; }
		}
		#endregion

		#region Operators
		/// <summary>Keeps the worst severity and every message.</summary>
		public static Result operator +(Result first, Result second)
		{
			if (first == null) return second;
			if (second == null) return first;
			Result worst = second.m_Severity >= first.m_Severity ? second : first;
			string description = first.m_Description;
			if (second.m_Description.Length > 0)
				description = description.Length > 0 ? description + Environment.NewLine + second.m_Description : second.m_Description;
			return new Result(worst.m_Code, worst.m_Severity, description, worst.m_NoDataFound);
		}

		public static bool operator ==(Result first, Result second)
		{
			if (ReferenceEquals(first, second)) return true;
			if ((object)first == null || (object)second == null) return false;
			return first.m_Code == second.m_Code && first.m_Severity == second.m_Severity && first.m_NoDataFound == second.m_NoDataFound;
		}

		public static bool operator !=(Result first, Result second)
		{
			return !(first == second);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as Result);
		}

		public override int GetHashCode()
		{
			return m_Code.GetHashCode() ^ m_Severity.GetHashCode();
		}

		public override string ToString()
		{
			return m_Severity + " " + m_Code + ": " + m_Description;
		}
		#endregion
	}
}
