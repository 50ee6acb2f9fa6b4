/*
 * Typed input for the reinitiate-trust command, holding the trusted thumbprints as a single
 * string. ExecuteValidation keeps the base checks and adds one required-value result for that
 * string.
 */
using System.Diagnostics.CodeAnalysis;

using EvteTo.RaldaVik.Utilities;
using EvteTo.RaldaVik.Installation.Common;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    /// Strongly typed ReinitiateTrustParameters.
    /// </summary>
    public class ReinitiateTrustParameters : RaldaVikCommandParameters
    {
        #region Properties

        /// <summary>
        /// Gets the TrustedThumbprints.
        /// </summary>
        public string TrustedThumbprints { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReinitiateTrustParameters() : base()
        {
        }

        #endregion

        #region Abstract Class Methods
        /// <summary>
        /// Base validation runs first, and then the required-value check for TrustedThumbprints is
        /// added to ValidationOutput.
        /// </summary>
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(
                                                 this.GetMemberName(q => q.TrustedThumbprints),
                                                 this.TrustedThumbprints));
        }
        #endregion

    }
}
