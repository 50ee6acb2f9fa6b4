using System;
using System.Collections.Generic;
using System.Linq;

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   Helper methods for validating parameters.
	/// </summary>
	public static class ParameterValidationHelper
	{
		/// <summary>
		///   Verifies the required parameter.
		/// </summary>
		/// <param name="parameterKey"> The parameter key appearance. </param>
		/// <param name="parameterValue"> The parameter value. </param>
		/// <returns> The <see cref="ValidationResult" /> . </returns>
		public static ValidationResult VerifyRequiredParameter(string parameterKey, string parameterValue)
		{
			return VerifyRequiredParameter(parameterKey, parameterValue, true);
		}

		/// <summary>
		///   Verifies the required parameter.
		/// </summary>
		/// <param name="parameterKey"> The parameter key appearance. </param>
		/// <param name="parameterValue"> The parameter value. </param>
		/// <param name="allowEmptyValue"> The allow empty value. </param>
		/// <returns> The <see cref="ValidationResult" /> . </returns>
		public static ValidationResult VerifyRequiredParameter(string parameterKey, string parameterValue, bool allowEmptyValue)
		{
			// With allowEmptyValue an empty string passes and only null fails; whitespace always
			// passes.
			if (parameterValue == null || (!allowEmptyValue && parameterValue.Length == 0))
			{
				return new ValidationResult(ValidationStatusCode.RequiredParameterMissing,
					Strings.RequiredParameterMissing.FormatString(parameterKey));
			}

			return ValidationResult.Success;
		}

		/// <summary>
		///   The verify enum value.
		/// </summary>
		/// <param name="enumType"> The enum type. </param>
		/// <param name="enumValue"> The enum value. </param>
		/// <param name="parameterKey"> The parameter key appearance. </param>
		/// <returns> The <see cref="ValidationResult" /> . </returns>
		public static ValidationResult VerifyEnumValue(Type enumType, string enumValue, string parameterKey)
		{
			try
			{
				// Case-insensitive, and numeric strings also parse even when no member has that
				// value.
				Enum.Parse(enumType, enumValue, true);

				return ValidationResult.Success;
			}
			catch (ArgumentNullException e)
			{
				return new ValidationResult(
					ValidationStatusCode.InvalidParameterFormat, e.Message, e.ToString());
			}
			catch (ArgumentException e)
			{
				string possibleValues = string.Join(", ", enumType.GetEnumNames());
				// Without a parameter key, the message names the enum type instead of the
				// parameter.
				string message = parameterKey != null
					? Strings.InvalidArgumentEnumValue.FormatString(enumValue, parameterKey, possibleValues)
					: Strings.InvalidEnumValue.FormatString(enumValue, enumType, possibleValues);
				return new ValidationResult(
					ValidationStatusCode.InvalidParameterFormat, message, e.ToString());
			}
			catch (OverflowException e)
			{
				return new ValidationResult(
					ValidationStatusCode.InvalidParameterFormat, e.Message, e.ToString());
			}
		}

		/// <summary>
		///   The verify enum value.
		/// </summary>
		/// <param name="enumType"> The enum type. </param>
		/// <param name="enumValue"> The enum value. </param>
		/// <returns> The <see cref="ValidationResult" /> . </returns>
		public static ValidationResult VerifyEnumValue(Type enumType, string enumValue)
		{
			return VerifyEnumValue(enumType, enumValue, null);
		}

		/// <summary>
		/// The verify value is in collection.
		/// </summary>
		/// <param name="value"> The value. </param>
		/// <param name="validValues"> The valid Values. </param>
		/// <param name="ignoreCase"> The ignore case. </param>
		/// <param name="parameterKey"> The parameter Key. </param>
		/// <returns> The <see cref="ValidationResult" /> . </returns>
		public static ValidationResult VerifyValueIsInCollection(string value, ICollection<string> validValues, bool ignoreCase, string parameterKey)
		{
			// The comparison is culture-invariant; ignoreCase only switches case sensitivity.
			var compareOption = ignoreCase ? StringComparer.InvariantCultureIgnoreCase : StringComparer.InvariantCulture;
			if (!validValues.Contains(value, compareOption))
			{
				string possibleValues = string.Join(", ", validValues);
				string message = Strings.InvalidArgumentEnumValue.FormatString(value, parameterKey, possibleValues);
				// No exception text exists here, so the details argument is null.
				return new ValidationResult(ValidationStatusCode.InvalidParameterFormat, message, null);
			}

			return ValidationResult.Success;
		}
	}
}
