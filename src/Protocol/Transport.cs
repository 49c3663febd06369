/*
 * Sends a protocol message over an IHttpTransmitter by reflecting over its fields. It refuses an
 * insecure transmitter and checks NotNull fields first. It then writes every non-null HttpHeader
 * field as a string header, followed by at most one HttpBody byte array as the body, using the
 * encoding Unmarshaller parses on the receiving side.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Xml.Serialization;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Extensions;

namespace eIDSigner.Shared.Protocol
{
    public static class Transport
    {
        public static void Transfer(object message, IHttpTransmitter transmitter)
        {
            // The secure check comes first, so nothing is read from the message or written to an
            // untrusted transmitter.
            if (!transmitter.IsSecure())
            {
                throw new SecurityException("Signer service connection not trusted");
            }

            // One field list serves validation, headers and body, so all three steps see the same
            // fields.
            var fields = message.GetType().GetFields(true);

            try
            {
                // Validation failures are rewrapped with an "Error: " prefix, keeping the original
                // as the inner exception.
                InputValidation(message, fields);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error: " + e.Message, e);
            }

            // Headers are added before the body. If header writing throws, the body is never set,
            // though headers written earlier remain added.
            AddHttpHeaders(message, transmitter, fields);

            AddBody(message, transmitter, fields);
        }

        private static void InputValidation(object message, FieldInfo[] fields)
        {
            foreach (var field in fields)
            {
                var notNull = field.GetCustomAttribute<NotNull>();
                // Only a field holding null fails; value-typed fields always hold a value.
                if (notNull != null && field.GetValue(message) == null)
                {
                    throw new ApplicationException("Input validation error: empty field: " + field.Name);
                }
            }
        }

        private static void AddHttpHeaders(object message, IHttpTransmitter transmitter, FieldInfo[] fields)
        {
            foreach (var field in fields)
            {
                var httpHeader = field.GetCustomAttribute<HttpHeader>();
                if (httpHeader != null)
                {
                    object value;
                    try
                    {
                        value = field.GetValue(message);
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("Error reading field: " + field.Name, e);
                    }

                    // A null field produces no header at all, so the receiver leaves that field at
                    // its default.
                    if (value != null)
                    {
                        var headerName = httpHeader.Value;
                        // simple serialization of basic types

                        string headerValue;

                        // Encoding examples: true becomes "True", 42 becomes "42", and an enum
                        // member with value 3 becomes "3", which Enum.Parse reads back on the
                        // receiving side.
                        if (field.FieldType == typeof(string))
                        {
                            headerValue = (string)value;
                        }
                        else if (field.FieldType == typeof(int))
                        {
                            headerValue = ((int)value) + "";
                        }
                        else if (field.FieldType == typeof(bool))
                        {
                            headerValue = ((bool)value) + "";
                        }
                        else if (typeof(Enum).IsAssignableFrom(field.FieldType))
                        {
                            headerValue = ((int)value) + "";
                        }
                        else
                        {
                            // Any other field type stops the transfer after the headers already
                            // written.
                            throw new ApplicationException("");
                        }

                        transmitter.AddHeader(headerName, headerValue);
                    }
                }
            }
        }

        private static void AddBody(object message, IHttpTransmitter transmitter, IEnumerable<FieldInfo> fields)
        {
            // At most one HttpBody field is allowed; with none, no body is set.
            FieldInfo httpBodyField = null;
            HttpBody httpBody = null;

            foreach (var field in fields)
            {
                var currentHttpBody = field.GetCustomAttribute<HttpBody>();
                if (currentHttpBody != null)
                {
                    if (httpBodyField == null)
                    {
                        httpBodyField = field;
                        httpBody = currentHttpBody;
                    }
                    else
                    {
                        throw new ApplicationException("Multiple [HttpBody] fields detected");
                    }
                }
            }

            if (httpBodyField == null)
            {
                return;
            }

            object value;

            try
            {
                value = httpBodyField.GetValue(message);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error reading field: " + httpBodyField.Name, e);
            }

            // The body field must hold a byte array. Its value and the attribute's content type go
            // to SetBody as they are.
            var messageData = (byte[])value;

            transmitter.SetBody(messageData, httpBody.ContentType);
        }
    }
}
