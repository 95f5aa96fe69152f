/*
 * A plain data holder for one authentication field: its Type, header text, default and remembered
 * values, and the pass_char flag.
 */
using System;

namespace Aux_DS_META
{
    public class META_Auth_Field
    {
        public Type type;
        public string header;
        public string default_value;
        public string remembered_value;
        public bool pass_char;

        /// <summary>
        /// Copies each argument into the matching public field, with no checks.
        /// </summary>
        public META_Auth_Field(Type param_type, string param_header, string param_default_value, string param_remembered_value, bool param_pass)
        {
            this.type = param_type;
            this.header = param_header;
            this.default_value = param_default_value;
            this.remembered_value = param_remembered_value;
            this.pass_char = param_pass;
        }
    }
}
