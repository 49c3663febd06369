/*
 * Turns an incoming HTTP request into a typed protocol message. The constructor scans the catalog
 * once, building a map from discriminator value to class and fixing the discriminator header name,
 * the version header name and the version number, all of which must agree across classes. Receive
 * then checks the channel and version, picks the class by its discriminator header and creates it.
 * It fills the header fields and body field, checks NotNull fields and finally runs PostConstruct
 * methods. Header values are parsed the way Transport encodes them.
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
    public class Unmarshaller
    {
        /// <summary>
        /// These four fields are set only by ProcessMessageCatalog and read by Receive.
        /// </summary>
        private string _protocolMessageDiscriminatorHeaderName;
        private Dictionary<string, Type> _protocolMessageClasses;
        private string _protocolVersionHeaderName;
        /// <summary>
        /// Nullable so the first catalog class can set the version that all others must match.
        /// </summary>
        private int? _protocolVersion;

        public Unmarshaller(IProtocolMessageCatalog catalog)
        {
            ProcessMessageCatalog(catalog);
        }

        private void ProcessMessageCatalog(IProtocolMessageCatalog catalog)
        {
            _protocolMessageClasses = new Dictionary<string, Type>();

            foreach (var protocolMessageClass in catalog.GetCatalogClasses())
            {
                // discriminator
                var discriminatorField = FindDiscriminatorField(protocolMessageClass);
                // Every class's discriminator must use the same header name, since Receive looks
                // only under that one name.
                var headerName = discriminatorField.GetCustomAttribute<HttpHeader>().Value;

                if (_protocolMessageDiscriminatorHeaderName == null)
                {
                    _protocolMessageDiscriminatorHeaderName = headerName;
                }
                else if (!_protocolMessageDiscriminatorHeaderName.Equals(headerName))
                {
                    throw new ApplicationException("Discriminator field not the same over all message classes");
                }

                // The field is static, so it is read without an instance.
                var discriminatorValue = (string)discriminatorField.GetValue(null);

                // Two classes with the same Type value would make the lookup ambiguous, so
                // construction fails instead.
                if (_protocolMessageClasses.ContainsKey(discriminatorValue))
                {
                    throw new ApplicationException("Discriminator field not unique for: " + protocolMessageClass.Name);
                }

                _protocolMessageClasses.Add(discriminatorValue, protocolMessageClass);

                // version

                var protocolVersionField = FindProtocolVersionField(protocolMessageClass);
                var versionHeaderName = protocolVersionField.GetCustomAttribute<HttpHeader>().Value;

                if (_protocolVersionHeaderName == null)
                {
                    _protocolVersionHeaderName = versionHeaderName;
                }
                else if (!_protocolVersionHeaderName.Equals(versionHeaderName))
                {
                    throw new ApplicationException("Protocol version field not the same over all message classes");
                }

                // The first class's version becomes the reference; any class reporting another
                // number fails construction.
                var version = (int)protocolVersionField.GetValue(null);

                if (!_protocolVersion.HasValue)
                {
                    _protocolVersion = version;
                }
                else if (!_protocolVersion.Value.Equals(version))
                {
                    throw new ApplicationException("Protocol version not the same over all message classes");
                }
            }
        }

        private FieldInfo FindDiscriminatorField(Type messageType)
        {
            // Without FlattenHierarchy, public static fields of base classes are not returned, so
            // each message class must declare its own discriminator field. The first marked field
            // found is used.
            foreach (var field in messageType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttribute<MessageDiscriminator>() != null)
                {
                    // The type and header checks make a misdeclared discriminator fail at
                    // construction rather than during Receive.
                    if (field.FieldType != typeof(string))
                    {
                        throw new ApplicationException("Message discriminator field should be a String");
                    }

                    if (field.GetCustomAttribute<HttpHeader>() == null)
                    {
                        throw new ApplicationException("Message discriminator field should be a HTTP header");
                    }

                    return field;
                }
            }

            throw new ApplicationException("No message discriminator field found on " + messageType.Name);
        }

        private FieldInfo FindProtocolVersionField(Type messageType)
        {
            // This lookup uses the extension overload taking true; the version field is declared
            // once on ProtocolMessage rather than on each message class.
            foreach (var field in messageType.GetFields(BindingFlags.Public | BindingFlags.Static, true))
            {
                if (field.GetCustomAttribute<ProtocolVersion>() != null)
                {
                    if (field.FieldType != typeof(int))
                    {
                        throw new ApplicationException("Protocol version field should be an int");
                    }

                    if (field.GetCustomAttribute<HttpHeader>() == null)
                    {
                        throw new ApplicationException("Protocol version field should be a HTTP header");
                    }

                    return field;
                }
            }

            throw new ApplicationException("No protocol version field field found on " + messageType.Name);
        }

        public object Receive(IHttpReceiver receiver)
        {
            // An insecure receiver is refused before any header is read.
            if (!receiver.IsSecure())
            {
                throw new SecurityException("HTTP receiver over unsecure channel");
            }

            // check version
            var versionString = receiver.GetHeaderValue(_protocolVersionHeaderName) ?? throw new ApplicationException("No protocol version header");

            // A missing version header has already thrown. A non-numeric value makes int.Parse
            // throw FormatException, which is not wrapped. A value of "2" against version 1 fails
            // the check below.
            var version = int.Parse(versionString);
            if (!_protocolVersion.Equals(version))
            {
                throw new ApplicationException("Protocol version mismatch");
            }

            // find the right class
            var discriminatorValue = receiver.GetHeaderValue(_protocolMessageDiscriminatorHeaderName);
            // A missing discriminator header and an unknown value both leave the type null and end
            // in "Unsupported message".
            Type protocolMessageType = null;
            if (discriminatorValue != null)
            {
                _protocolMessageClasses.TryGetValue(discriminatorValue, out protocolMessageType);
            }
            if (protocolMessageType == null)
            {
                throw new ApplicationException("Unsupported message: " + discriminatorValue);
            }

            object messageDeserialized;
            try
            {
                // Every catalog class needs a public parameterless constructor for this call.
                messageDeserialized = Activator.CreateInstance(protocolMessageType);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error: " + e.Message, e);
            }

            // add http header fields
            try
            {
                // Header parse errors, such as "abc" for an int field, are rethrown as
                // ApplicationException with the original inside.
                InjectHttpHeaderFields(receiver, protocolMessageType, messageDeserialized);
            }
            catch (Exception e)
            {
                throw new ApplicationException("error: " + e.Message, e);
            }
            
            // add http body field
            var fields = protocolMessageType.GetFields(true);
            // The body must be injected after the headers and before PostConstruct, because
            // SignatureDataMessage slices Body using the size headers.
            InjectHttpBody(receiver, messageDeserialized, fields);
            
            // input validation
            InputValidation(messageDeserialized, fields);

            // post construct semantics
            PostConstructSemantics(protocolMessageType, messageDeserialized);

            // returns
            return messageDeserialized;

        }

        /// <summary>
        /// Driven by the headers actually received: headers without a matching field are ignored,
        /// and fields without a header keep their constructor values.
        /// </summary>
        private void InjectHttpHeaderFields(IHttpReceiver receiver, Type protocolMessageType, object message)
        {
            var headerNames = receiver.GetHeaderNames();
            foreach (var headerName in headerNames)
            {
                var field = FindHttpHeaderField(protocolMessageType, headerName);
                if (field != null)
                {
                    // unserialize string
                    var value = receiver.GetHeaderValue(headerName);

                    // add to deserialized message
                    if (field.FieldType == typeof(string))
                    {
                        field.SetValue(message, value);
                    }
                    else if (field.FieldType == typeof(int))
                    {
                        // Parsing mirrors Transport. int.Parse reads "42", bool.Parse accepts
                        // "True" regardless of case, and Enum.Parse accepts either a member name
                        // or the numeric string Transport sends.
                        field.SetValue(message, int.Parse(value));
                    }
                    else if (field.FieldType == typeof(bool))
                    {
                        field.SetValue(message, bool.Parse(value));
                    }
                    else if (typeof(Enum).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(message, Enum.Parse(field.FieldType, value));
                    }
                    else
                    {
                        // An unsupported field type fails only when a header for it actually
                        // arrives.
                        throw new ApplicationException("Unsupported http header field type: " + field.Name);
                    }
                }
            }
        }

        private FieldInfo FindHttpHeaderField(Type protocolMessageType, string headerName)
        {
            // Header names are matched against each HttpHeader field ignoring case, since HTTP
            // header names are case-insensitive. The first match wins, and null means no field.
            if (headerName == null)
            {
                throw new ApplicationException("Header name should not be null");
            }

            foreach (var field in protocolMessageType.GetFields(true))
            {
                var httpHeader = field.GetCustomAttribute<HttpHeader>();
                if (httpHeader != null)
                {
                    var headerNameCandidate = httpHeader.Value;
                    if (headerName.Equals(headerNameCandidate, StringComparison.OrdinalIgnoreCase))
                    {
                        return field;
                    }
                }
            }

            return null;
        }

        private void InjectHttpBody(IHttpReceiver receiver, object message, FieldInfo[] fields)
        {
            // Same single-body rule as Transport: more than one HttpBody field throws, and none
            // means the body is not read.
            FieldInfo httpBodyField = null;

            foreach (var field in fields)
            {
                if (field.GetCustomAttribute<HttpBody>() != null)
                {
                    if (httpBodyField == null)
                    {
                        httpBodyField = field;
                    }
                    else
                    {
                        throw new ApplicationException("Multiple [HttpBody] fields detected");
                    }
                }
            }

            if (httpBodyField == null)
            {
                // no http body message
                return;
            }

            var httpBody = receiver.GetBody();

            try
            {
                // If the body value does not fit the field's type, SetValue throws and the error
                // is wrapped.
                httpBodyField.SetValue(message, httpBody);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Runs after all injection, so a NotNull reference field whose header or body was absent
        /// is caught here.
        /// </summary>
        private void InputValidation(object message, FieldInfo[] fields)
        {
            foreach (var field in fields)
            {
                var notNull = field.GetCustomAttribute<NotNull>();
                if (notNull != null)
                {
                    object value;

                    try
                    {
                        value = field.GetValue(message);
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("Error: " + e.Message, e);
                    }
                    if (value == null)
                    {
                        throw new ApplicationException("Field should not be null: " + field.Name);
                    }
                }
            }
        }

        /// <summary>
        /// GetMethods returns public methods only, so PostConstruct methods must be public; they
        /// are invoked with no arguments.
        /// </summary>
        private void PostConstructSemantics(Type protocolMessageType, object message)
        {
            var methods = protocolMessageType.GetMethods();
            foreach (var method in methods)
            {
                var postConstruct = method.GetCustomAttribute<PostConstruct>();
                if (postConstruct != null)
                {
                    try
                    {
                        method.Invoke(message, new object[] { });
                    }
                    catch (TargetInvocationException e)
                    {
                        // Unwrapping keeps an ApplicationException thrown inside PostConstruct,
                        // such as the size mismatch in SignatureDataMessage, as the error the
                        // caller sees. Other inner exceptions are wrapped.
                        if (e.InnerException is ApplicationException)
                        {
                            throw e.InnerException;
                        }
                        else
                        {
                            throw new ApplicationException("PostConstruct method invocation error: " + e.InnerException.Message, e.InnerException);
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures of the call itself, such as a parameter count mismatch, land
                        // here.
                        throw new ApplicationException("PostConstruct error: " + e.Message, e);
                    }
                }
            }
        }
    }
}
