using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Defines criterion that is based on a particular domain object property.
    /// </summary>
    [DataContract]
    public abstract class PropertyCriterion : Criterion
    {
        private string _propertyName;
        /// <summary>
        /// Defaults to RegexOptions.None when a constructor without options is used.
        /// </summary>
        private RegexOptions _comparisonOptions;

        /// <summary>
        /// Protected constructor.
        /// </summary>
        protected PropertyCriterion() { }

        /// <summary>
        /// Protected constructor that takes a property name.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        protected PropertyCriterion(string propertyName)
        {
            // The name is not checked; the SQL builder maps it to a column or quotes it as an
            // identifier.
            _propertyName = propertyName;
        }

        /// <summary>
        /// Protected constructor that takes a property name and comparison options.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <param name="comparisonOptions">Regular expression options for the comparison.</param>
        protected PropertyCriterion(string propertyName, RegexOptions comparisonOptions)
        {
            _propertyName = propertyName;
            _comparisonOptions = comparisonOptions;
        }

        /// <summary>
        /// Name of the object's property, as it would be referenced in code.
        /// </summary>
        [DataMember]
        public virtual string PropertyName
        {
            get { return _propertyName; }
            // Changing the name after construction changes the column used the next time SQL is
            // built.
            set { _propertyName = value; }
        }

        /// <summary>
        /// Extra options to use during a regular expression evaluation.
        /// </summary>
        [DataMember]
        public virtual RegexOptions ComparisonOptions
        {
            // Stored and serialized only; nothing in the SQL builder reads it.
            get { return _comparisonOptions; }
            set { _comparisonOptions = value; }
        }
    }
}
