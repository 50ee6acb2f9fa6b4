/*
 * Typed input for both restart commands, holding the action name as a string. Validation requires
 * the action and checks it against RestartOption, and the commands convert it into that enum only
 * after Validate.
 */
using System;

using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;
using EvteTo.RaldaVik.Installation.Common;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    /// Strong types paramater for CertificateCommand
    /// </summary>
    public class RestartCommandParameters : RaldaVikCommandParameters
    {
        #region Properties

        /// <summary>
        /// Gets the Restart action.
        /// </summary>
        public string Action { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public RestartCommandParameters() : base()
        {
        }

        #endregion

        #region Abstract Class Methods
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                                                 this.GetMemberName(q => q.Action),
                                                 this.Action));

            // The enum check sits beside the required-value check, and the commands rely on it
            // before calling Enum.Parse, which throws ArgumentException for a name that is not in
            // RestartOption.
            ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), this.Action,
                                                this.GetMemberName(q => q.Action)));
        }

        #endregion
    }
}
