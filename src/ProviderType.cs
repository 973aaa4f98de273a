/*
 * Sign-in methods stored in one byte: guest, automatic, register, login and three social
 * providers.
 */
using System;

[Serializable]
public enum ProviderType : byte
{
    Guest,
    Auto, 
    Register, 
    Login,
    Facebook,
    Apple,
    Google,
}
