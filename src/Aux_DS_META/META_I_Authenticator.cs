/*
 * Contract for listing auth types, the fields each needs, and authenticating with per-field input
 * to a string.
 */
using System.Collections.Generic;

namespace Aux_DS_META
{
    public interface META_I_Authenticator
    {
        List<string> Get_Auth_Types();
        List<META_Auth_Field> Get_Fields(string param_auth_type);
        string Authenticate(string param_auth_type, List<string> param_input_per_field);
    }
}
