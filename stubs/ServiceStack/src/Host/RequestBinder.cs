// Stand-in for ServiceStack's request binding, written from this project's callers (the request DTOs
// and the clients that post them): not ServiceStack's own code. A JSON body (ServiceStack.Text) or
// the form fields fill the DTO, then the query string, then the route's placeholder values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using ServiceStack.Text;

namespace ServiceStack
{
    internal static class RequestBinder
    {
        public static async Task<object> BindAsync(NetCoreRequest request, RouteMatch match, CancellationToken token)
        {
            var requestType = match.Operation.RequestType;
            var http = request.OriginalRequest;
            object dto = null;
            IEnumerable<KeyValuePair<string, StringValues>> formFields = null;

            if (http.HasFormContentType)
            {
                var form = await http.ReadFormAsync(token);
                request.SetFiles(form.Files);
                formFields = form;
            }
            else if (http.ContentLength > 0 || http.Headers.ContainsKey("Transfer-Encoding"))
            {
                using var reader = new StreamReader(http.Body, Encoding.UTF8);
                var body = await reader.ReadToEndAsync(token);
                if (body.TrimStart().StartsWith("{", StringComparison.Ordinal))
                {
                    dto = JsonSerializer.DeserializeFromString(body, requestType);
                }
            }

            dto ??= Activator.CreateInstance(requestType);

            if (formFields != null)
            {
                Populate(dto, formFields);
            }

            Populate(dto, http.Query);
            Populate(dto, match.Values.Select(v => new KeyValuePair<string, StringValues>(v.Key, v.Value)));
            return dto;
        }

        /// <summary>Sets the DTO's properties (names case-insensitive) from string values; unknown names are skipped.</summary>
        public static void Populate(object dto, IEnumerable<KeyValuePair<string, StringValues>> values)
        {
            var properties = DtoProperties.Get(dto.GetType());
            foreach (var pair in values)
            {
                if (!properties.TryGetValue(pair.Key, out var property) || property.SetMethod == null || !property.SetMethod.IsPublic)
                {
                    continue;
                }

                // Repeated names (?a=1&a=2) join into one comma-separated list.
                var text = pair.Value.Count > 1 ? string.Join(",", pair.Value.ToArray()) : pair.Value.ToString();
                var type = property.PropertyType;
                if (string.IsNullOrEmpty(text) && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    continue;
                }

                property.SetValue(dto, ConvertValue(text, type, pair.Key));
            }
        }

        /// <summary>
        /// A string value as the property type: strings as they are; numbers, bool, enums (by name or
        /// number), dates, Guids, and lists (comma-separated or JSON) and objects (JSON) through
        /// ServiceStack.Text.
        /// </summary>
        public static object ConvertValue(string text, Type type, string name)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            if (string.IsNullOrEmpty(text) && !type.IsValueType)
            {
                return null;
            }

            try
            {
                return AutoMappingUtils.ChangeTo(text, type);
            }
            catch (Exception e)
            {
                throw new ArgumentException($"'{text}' is not a valid {type.Name} for '{name}'.", name, e);
            }
        }
    }
}
