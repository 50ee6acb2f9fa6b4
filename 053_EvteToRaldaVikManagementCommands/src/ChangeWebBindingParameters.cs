/*
 * Strongly typed input for the web-binding command. MetadataHelper.ParseInputParameters fills it,
 * and ExecuteValidation then checks it, adding one required-value result per property to
 * ValidationOutput on top of the base checks.
 */
using System.Diagnostics.CodeAnalysis;

using EvteTo.RaldaVik.Utilities;
using EvteTo.RaldaVik.Installation.Common;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    /// Input for change-raldavik-web-binding. Both properties are required, so validation fails when
    /// either is left unset.
    /// </summary>
    public class ChangeWebBindingParameters : RaldaVikCommandParameters
    {

        #region Properties

        public string CertificateThumbprint { get; set; }

        public string RaldaVikWebBaseAddress { get; set; }

        #endregion

        #region Constructor

        public ChangeWebBindingParameters() : base() { }

        #endregion

        #region Abstract Class Methods

        /// <summary>
        /// Base validation runs first so the inherited checks are kept. GetMemberName takes each
        /// property name from a lambda rather than a string literal, so the reported name follows
        /// the property if it is renamed.
        /// </summary>
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                                                                this.GetMemberName(q => q.CertificateThumbprint),
                                                                this.CertificateThumbprint));

            ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                                                                  this.GetMemberName(q => q.RaldaVikWebBaseAddress),
                                                                  this.RaldaVikWebBaseAddress));

        }

        #endregion

    }
}
