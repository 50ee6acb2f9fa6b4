/*
 * Tags a MigrationParameters property with the variable name it is copied to; a null key is
 * rejected when the attribute is constructed.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;

    internal sealed class MigrationUserDataAttribute : Attribute
    {
        public MigrationUserDataAttribute(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            this.Key = key;
        }

        public string Key { get; private set; }
    }
}
