namespace WellaNor.Setup.Base.CommandLine
{
    using System;

    /// <summary>
    /// Describes a command-line option property: its switch, help text, position, value type,
    /// default value and whether it must be given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class CommandLineParameterAttribute : Attribute
    {
        public string Command { get; set; }

        public string Description { get; set; }

        public int ParameterIndex { get; set; }

        public Type ParameterType { get; set; }

        public object DefaultValue { get; set; }

        public bool Required { get; set; }
    }
}
