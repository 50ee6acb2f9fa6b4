/*
 * Carries an error heading and messages for display, plus the controller and action to return to
 * afterwards.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;

    public class CustomValidationErrorModel
    {
        public string ErrorHeading { get; set; }

        public IEnumerable<string> Errors { get; set; }

        public string ReturnAction { get; set; }

        public string ReturnController { get; set; }
    }
}
