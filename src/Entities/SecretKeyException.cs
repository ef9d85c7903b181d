/*
 * Raised by SecretKeyService when no usable certificate is found.
 */
using System;

namespace DalnoVan.Entities
{
    public class SecretKeyException : Exception
    {
        public SecretKeyException(string message)
            : base(message)
        {
        }
    }
}
