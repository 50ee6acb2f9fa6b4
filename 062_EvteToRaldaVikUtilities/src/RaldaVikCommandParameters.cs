using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   RaldaVikCmdletParameters base class
	/// </summary>
	public class RaldaVikCommandParameters
	{
		public RaldaVikCommandParameters()
		{
			ValidationOutput = new NegativeValidationResultCollection();
		}

		/// <summary>
		///   Indicates that the Cmdlet is to be run in validation mode only;
		///   no actions will be taken on the target server.
		/// </summary>
		public bool ValidationMode { get; set; }

		/// <summary>
		///   A set of validation no codes that are not to be returned as errors. This is a semi-colon, comma or blank separated list of numeric validation codes.
		/// </summary>
		public string IgnoreValidationCodes { get; set; }

		/// <summary>
		///   The list of validation codes to ignore.
		/// </summary>
		public IList<int> ValidationCodesToIgnore
		{
			get
			{
				// A new list is built on every read, so callers in a loop parse the string each
				// time.
				List<int> codes = new List<int>();
				if (string.IsNullOrWhiteSpace(IgnoreValidationCodes))
				{
					return codes;
				}

				// Commas, semicolons and blanks all act as separators, and tokens that are not
				// integers are silently dropped.
				foreach (string codeString in IgnoreValidationCodes.SplitDistinct(",", ";", " "))
				{
					int code;
					if (int.TryParse(codeString, out code))
					{
						codes.Add(code);
					}
				}

				return codes;
			}
		}

		/// <summary>
		///   A protected collection of validation errors.
		/// </summary>
		protected NegativeValidationResultCollection ValidationOutput { get; private set; }

		/// <summary>
		///   Verifies the encapsulated input parameters encapsulated by this object.
		///   This method can throw ValidationException.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We want to capture general validation exceptions so we can throw a ValidationException back to the caller with a ValidationExecutionFailed error code.")]
		public void Validate()
		{
			// validate input params and save off failures
			try
			{
				// Failures recorded by the override before it throws stay in the collection, and
				// the execution failure is added after them.
				ExecuteValidation();
			}
			catch (Exception validationExecutionFailed)
			{
				// back-end exceptions last, if our validations are good
				// get the next exception anyway because most engines just puke 'Exception has been thrown.' for AggregateExceptions
				string message = validationExecutionFailed is AggregateException ? SyntaxHelper.GetInnermostException(validationExecutionFailed).Message : validationExecutionFailed.Message;

				// add the Validation Execution Failed to the collection even it the validations didn't fail
				ValidationResult result = new ValidationResult(ValidationStatusCode.ValidationExecutionFailed, Strings.ValidationExecutionFailed.FormatString(message), validationExecutionFailed.ToString());
				// This entry is only kept because its status is a failure; the collection drops
				// successful results.
				ValidationOutput.Add(result);
			}

			// if there are any error codes that are not to be ignored, thow a validation exception
			if (ValidationOutput.Any(v => !ValidationCodesToIgnore.Contains((int)v.StatusCode)))
			{
				throw new ValidationException(ValidationOutput);
			}
		}

		/// <summary>
		///   A protected virtual method that is inherited by Command derivatives to customize validation.
		/// </summary>
		protected virtual void ExecuteValidation()
		{
		}
	}
}
