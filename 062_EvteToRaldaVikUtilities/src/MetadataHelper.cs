namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads the commands metadata (commands-package.xml) and fills command parameters from it.
    /// </summary>
    public static class MetadataHelper
    {
        /// <summary>
        /// Gets the metadata of a command from the metadata file beside this assembly or, where this assembly is
        /// the host's own copy, from the first metadata file under the host's add-in folder that describes it.
        /// </summary>
        /// <param name="commandName">The command name.</param>
        /// <returns>The command metadata, or null when no file describes the command.</returns>
        public static CommandMetadata GetCommandMetadata(string commandName)
        {
            string directory = Path.GetDirectoryName(typeof(MetadataHelper).Assembly.Location);
            string ownFile = Path.Combine(directory, Constants.CommandsMetadataFileName);
            string addIns = Path.Combine(directory, "Management.Commands.AddIns");
            if (File.Exists(ownFile) || !Directory.Exists(addIns))
            {
                return GetCommandMetadata(commandName, ownFile);
            }

            return Directory.GetFiles(addIns, Constants.CommandsMetadataFileName, SearchOption.AllDirectories)
                .Select(file => GetCommandMetadata(commandName, file))
                .FirstOrDefault(metadata => metadata != null);
        }

        /// <summary>
        /// Gets the metadata of a command from a metadata file.
        /// </summary>
        /// <param name="commandName">The command name.</param>
        /// <param name="metadataFile">The metadata file.</param>
        /// <returns>The command metadata, or null when the file does not describe the command.</returns>
        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        /// <exception cref="InvalidOperationException">The file is not valid metadata.</exception>
        public static CommandMetadata GetCommandMetadata(string commandName, string metadataFile)
        {
            if (!File.Exists(metadataFile))
            {
                throw new FileNotFoundException(Strings.MetadataFileNotFound.FormatString(metadataFile), metadataFile);
            }

            CommandsMetadata commands;
            using (var stream = File.OpenRead(metadataFile))
            {
                commands = (CommandsMetadata)new XmlSerializer(typeof(CommandsMetadata)).Deserialize(stream);
            }

            return commands.Commands == null ? null : commands.Commands.FirstOrDefault(command => command.Name == commandName);
        }

        /// <summary>
        /// Sets the properties of a parameters object from the values of the command's metadata
        /// parameters. A parameter sets the property of its name (or alternative name); its value
        /// is read by its name, then by its alternative name.
        /// </summary>
        /// <param name="metadata">The command metadata.</param>
        /// <param name="parameters">The object to fill.</param>
        /// <param name="getValue">Gives the value of a parameter by name, or null when it was not given.</param>
        /// <exception cref="ValidationException">Values are missing, not valid or cannot be converted.</exception>
        public static void ParseInputParameters(this CommandMetadata metadata, object parameters, Func<string, string> getValue)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            if (getValue == null)
            {
                throw new ArgumentNullException("getValue");
            }

            var failures = new NegativeValidationResultCollection();
            var parameterList = metadata.Input == null || metadata.Input.Parameters == null ? new ParameterMetadata[0] : metadata.Input.Parameters;
            Func<ParameterMetadata, string> valueOf = parameter =>
                getValue(parameter.Name) ?? (string.IsNullOrEmpty(parameter.AlternativeName) ? null : getValue(parameter.AlternativeName));

            foreach (var parameter in parameterList)
            {
                string value = valueOf(parameter);
                if (string.IsNullOrEmpty(value))
                {
                    // A flag is never required; another parameter can stand for a required one.
                    var substitute = string.IsNullOrEmpty(parameter.OptionalIfProvided)
                        ? null
                        : parameterList.FirstOrDefault(other => other.Name == parameter.OptionalIfProvided);
                    if (parameter.IsRequired && !parameter.IsFlag && (substitute == null || string.IsNullOrEmpty(valueOf(substitute))))
                    {
                        failures.Add(new ValidationResult(ValidationStatusCode.MetadataRequiredParameterMissing, Strings.RequiredParameterMissing.FormatString(parameter.Name)));
                    }

                    continue;
                }

                var failedValidation = parameter.Validations == null || parameter.Validations.Validations == null
                    ? null
                    : parameter.Validations.Validations.FirstOrDefault(validation => !Regex.IsMatch(value, validation.Expression));
                if (failedValidation != null)
                {
                    failures.Add(new ValidationResult(
                        ValidationStatusCode.MetadataParameterValidationFailed,
                        failedValidation.Error ?? Strings.MetadataParameterValidationFailed.FormatString(parameter.Name, value)));
                    continue;
                }

                var property = FindProperty(parameters.GetType(), parameter);
                if (property != null)
                {
                    failures.Add(SetProperty(parameters, property, parameter, value));
                }
            }

            if (failures.Count > 0)
            {
                throw new ValidationException(failures);
            }
        }

        /// <summary>
        /// Finds the writable public property named as the parameter, ignoring case.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, ParameterMetadata parameter)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(property => property.CanWrite).ToList();
            return properties.FirstOrDefault(property => property.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase))
                ?? properties.FirstOrDefault(property => property.Name.Equals(parameter.AlternativeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converts the value to the property's type and sets it.
        /// </summary>
        /// <returns>Success, or the failure of the conversion.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Converters throw plain exceptions for values they cannot convert.")]
        private static ValidationResult SetProperty(object parameters, PropertyInfo property, ParameterMetadata parameter, string value)
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type.IsEnum && !type.GetEnumNames().Contains(value.Trim(), StringComparer.OrdinalIgnoreCase))
            {
                return new ValidationResult(
                    ValidationStatusCode.MetadataParameterInvalidValue,
                    Strings.MetadataParameterInvalidValueMessage.FormatString(parameter.Name, value, string.Join(", ", type.GetEnumNames())));
            }

            object converted;
            try
            {
                converted = type.IsEnum
                    ? Enum.Parse(type, value.Trim(), true)
                    : TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value);
            }
            catch (Exception exception)
            {
                // A value that an optional parameter cannot take leaves the property at its default.
                return parameter.IsRequired
                    ? new ValidationResult(ValidationStatusCode.ErrorParsingMetadataParameterValue, Strings.MetadataErrorParsingParameterValue.FormatString(parameter.Name, value), exception.ToString())
                    : new ValidationResult(ValidationStatusCode.MetadataOptionalParameterInvalidValue, Strings.MetadataOptionalFieldInvalidValue.FormatString(parameter.Name), exception.ToString());
            }

            property.SetValue(parameters, converted, null);
            return ValidationResult.Success;
        }
    }
}
