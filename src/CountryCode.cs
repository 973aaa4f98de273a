/*
 * Country codes stored in one byte, with Unknown as the zero default value.
 */
using System;

[Serializable]
public enum CountryCode : byte
{
    Unknown, US, RU, AM
}
