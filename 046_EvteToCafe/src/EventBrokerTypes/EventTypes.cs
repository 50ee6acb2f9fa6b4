/*
 * Describes the JSON shapes exchanged with an event broker: events, event topics, subscriptions
 * and reply events, each mapped to camelCase JSON keys through Json.NET attributes. Json.NET
 * rejects a document that lacks a member marked Required.Always or holds null there, and it leaves
 * out NullValueHandling.Ignore members that are null. EventObject alone offers a parsing entry
 * point, FromJsonString. Topics read their schema reference through SchemaConverter, whose
 * ReadJson always yields an ExternalSchemaReference.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using EvteTo.Cafe;

namespace EvteTo.Cafe.EventBrokerTypes {

   
   /// <summary>
   /// Plain string names for event kinds. EventObject.EventType is typed Object, so nothing here
   /// limits which value it holds.
   /// </summary>
   public static class EventType
   {
      public static readonly String Request = "REQUEST";
      public static readonly String Error = "ERROR";
      public static readonly String Exception = "EXCEPTION";
      public static readonly String Alert = "ALERT";
      public static readonly String Critical = "CRITICAL";
      public static readonly String Info = "INFO";
      public static readonly String Task = "TASK";
      public static readonly String Status = "STATUS";
      public static readonly String Audit = "AUDIT";
      public static readonly String Any = "ANY";
   }

   [Serializable]
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
   public class EventObject
   {
      [JsonProperty(PropertyName = "@type", NullValueHandling = NullValueHandling.Ignore)]
      public static string JavaType
      {
         get
         {
            return "Event";
         }
      }

      /// <summary>
      /// Nullable, so an event without an id is allowed. With NullValueHandling.Ignore, a null Id
      /// is left out of the output.
      /// </summary>
      [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
      public Guid? Id { get; set; }

      [JsonProperty(PropertyName = "correlationId", NullValueHandling = NullValueHandling.Ignore)]
      public String CorrelationId { get; set; }

      /// <summary>
      /// Typed Object, so it takes a plain string such as one of the EventType names or any other
      /// JSON value, but it must still be present and non-null.
      /// </summary>
      [JsonProperty(PropertyName = "eventType", Required = Required.Always)]
      public Object EventType { get; set; }

      [JsonProperty(PropertyName = "description", Required = Required.Always)]
      public String Description { get; set; }

      [JsonProperty(PropertyName = "targetType", NullValueHandling = NullValueHandling.Ignore)]
      public String TargetType { get; set; }

      [JsonProperty(PropertyName = "targetId", NullValueHandling = NullValueHandling.Ignore)]
      public String TargetId { get; set; }

      [JsonProperty(PropertyName = "userName", Required = Required.Always)]
      public String UserName { get; set; }

      [JsonProperty(PropertyName = "sourceType", Required = Required.Always)]
      public String SourceType { get; set; }

      [JsonProperty(PropertyName = "sourceIdentity", Required = Required.Always)]
      public String SourceIdentity { get; set; }

      /// <summary>
      /// Neither Required nor nullable, so a document without "timeStamp" leaves DateTime's default
      /// value instead of failing.
      /// </summary>
      [JsonProperty(PropertyName = "timeStamp")]
      public DateTime Timestamp { get; set; }

      [JsonProperty(PropertyName = "tenantId", Required = Required.Always)]
      public String TenantId { get; set; }

      [JsonProperty(PropertyName = "eventTypeName")]
      public String EventTypeName { get; set; }

      [JsonProperty(PropertyName = "eventTopicId", NullValueHandling = NullValueHandling.Ignore)]
      public String EventTopicId { get; set; }

      /// <summary>
      /// Data and Headers are both LiteralMap and are dropped from the output when null.
      /// </summary>
      [JsonProperty(PropertyName = "data", NullValueHandling = NullValueHandling.Ignore)]
      public LiteralMap Data { get; set; }


      [JsonProperty(PropertyName = "headers", NullValueHandling = NullValueHandling.Ignore)]
      public LiteralMap Headers { get; set; }

      [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
      public static EventObject FromJsonString(String value, JsonSerializerSettings settings = null)
      {
         // A null settings argument falls back to the shared default settings, and a fresh
         // serializer is built on each call from whichever settings apply.
         var serializer = JsonSerializer.Create(settings ?? s_defaultJsonSerializerSettings);
         using (var stringReader = new StringReader(value))
         {
            // Returns null when the text is the JSON literal null. A missing required member makes
            // Deserialize throw instead.
            return (EventObject)serializer.Deserialize(stringReader, typeof(EventObject));
         }
      }

      /// <summary>
      /// Default JsonSerializerSettings, used only when FromJsonString receives no settings.
      /// </summary>
      private static JsonSerializerSettings s_defaultJsonSerializerSettings = new JsonSerializerSettings();
   }


   /// <summary>
   /// Describes an event topic. Unlike EventObject's Guid id, its Id is a required string.
   /// </summary>
   public class EventTopicObject
   {
      [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
      public String Name { get; set; }

      /// <summary>
      /// StringEnumConverter reads and writes the enum by its member name rather than its number.
      /// </summary>
      [JsonProperty(PropertyName = "type")]
      [JsonConverter(typeof(StringEnumConverter))]
      [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
      public EventTopicType Type { get; set; }

      [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
      public String Description { get; set; }

      [JsonProperty(PropertyName = "blockable", Required = Required.Always)]
      [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Blockable")]
      public Boolean Blockable { get; set; }

      [JsonProperty(PropertyName = "persistable", Required = Required.Always)]
      public Boolean Persistable { get; set; }

      [JsonProperty(PropertyName = "id", Required = Required.Always)]
      public String Id { get; set; }

      [JsonProperty(PropertyName = "serviceTypeId", Required = Required.Always)]
      public String ServiceTypeId { get; set; }

      /// <summary>
      /// The property is an interface, which Json.NET cannot construct on its own, so
      /// SchemaConverter supplies the concrete type when reading.
      /// </summary>
      [JsonProperty(PropertyName = "schemaReference")]
      [JsonConverter(typeof(SchemaConverter))]
      public ISchemaReference SchemaReference { get; set; }
   }

   public interface ISchemaReference
   {
      [JsonProperty(PropertyName = "type")]
      String Type { get; }
   }

   /// <summary>
   /// The only ISchemaReference implementation here. Type is a fixed "external" with no setter, so
   /// an incoming "type" value cannot change it.
   /// </summary>
   public class ExternalSchemaReference : ISchemaReference
   {
      [JsonProperty(PropertyName = "type")]
      [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
      [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
      public String Type
      {
         get
         {
            return "external";
         }
      }

      [JsonProperty(PropertyName = "schemaId")]
      public String SchemaId { get; set; }
   }

   public class SchemaConverter : JsonConverter
   {
      public override Boolean CanConvert(Type objectType)
      {
         return objectType == typeof(ExternalSchemaReference);
      }

      /// <summary>
      /// Ignores objectType and existingValue: whatever the JSON's "type" says, the result is a new
      /// ExternalSchemaReference filled from the reader.
      /// </summary>
      public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
      {
         return serializer.Deserialize<ExternalSchemaReference>(reader);
      }

      /// <summary>
      /// Writes the value with the normal serializer, so an ExternalSchemaReference comes out with
      /// its "type" and "schemaId" keys.
      /// </summary>
      public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
      {
         serializer.Serialize(writer, value);
      }
   }

   /// <summary>
   /// A subscription record in which id, topic, subscriber and endpoint are all required.
   /// </summary>
   public class SubscriptionObject
   {
      [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
      public String Description { get; set; }

      [JsonProperty(PropertyName = "id", Required = Required.Always)]
      public String Id { get; set; }

      [JsonProperty(PropertyName = "eventTopicId", Required = Required.Always)]
      public String EventTopicId { get; set; }

      [JsonProperty(PropertyName = "subscriberId", Required = Required.Always)]
      public String SubscriberId { get; set; }

      [JsonProperty(PropertyName = "endpoint", Required = Required.Always)]
      public String Endpoint { get; set; }
   }

   /// <summary>
   /// Differs from SubscriptionObject in that Id is optional and there is no Endpoint.
   /// </summary>
   public class SubscriptionSpecObject
   {
      [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
      public String Description { get; set; }

      [JsonProperty(PropertyName = "id")]
      public String Id { get; set; }

      [JsonProperty(PropertyName = "eventTopicId", Required = Required.Always)]
      public String EventTopicId { get; set; }

      [JsonProperty(PropertyName = "subscriberId", Required = Required.Always)]
      public String SubscriberId { get; set; }
   }

   public class ReplyEventObject
   {
      [JsonProperty(PropertyName = "@type", NullValueHandling = NullValueHandling.Ignore)]
      public static string JavaType
      {
         get
         {
            return "ReplyEvent";
         }
      }

      [JsonProperty(PropertyName = "correlationId", NullValueHandling = NullValueHandling.Ignore)]
      public String CorrelationId { get; set; }

      [JsonProperty(PropertyName = "originEventId", Required = Required.Always)]
      public String OriginEventId { get; set; }

      [JsonProperty(PropertyName = "eventTopicId", Required = Required.Always)]
      public String EventTopicId { get; set; }

      /// <summary>
      /// Optional, so a document without "error" reads as false.
      /// </summary>
      [JsonProperty(PropertyName = "error")]
      public Boolean Error { get; set; }

      [JsonProperty(PropertyName = "sourceIdentity", Required = Required.Always)]
      public String SourceIdentity { get; set; }

      [JsonProperty(PropertyName = "sourceType", Required = Required.Always)]
      public String SourceType { get; set; }

      /// <summary>
      /// Required here, whereas EventObject.Timestamp may be missing.
      /// </summary>
      [JsonProperty(PropertyName = "timeStamp", Required = Required.Always)]
      public DateTime Timestamp { get; set; }

      [JsonProperty(PropertyName = "data", NullValueHandling = NullValueHandling.Ignore)]
      public LiteralMap Data { get; set; }
   }
}
