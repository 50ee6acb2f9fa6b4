/*
 * Lets an MVC parameter or type be bound from a session entry. The attribute stores a session key
 * and hands out a nested DefaultModelBinder subclass that carries the same key. While binding,
 * that binder returns the object already held under the key, if its type fits, instead of creating
 * a new model, and default binding then fills that object's properties from the request.
 * Properties marked with SessionPropertyBindAttribute are bound into their current value rather
 * than replaced, so an object graph held in the session is updated in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// An attribute for binding to a session variable
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public sealed class SessionModelBinderAttribute : CustomModelBinderAttribute
    {
        #region Constructors

        /// <summary>
        /// SessionModelBinderAttribute constructor
        /// </summary>
        /// <param name="key">Session key for storing the model</param>
        public SessionModelBinderAttribute(string key)
        {
            Key = key;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the session key
        /// </summary>
        public string Key { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a binder
        /// </summary>
        /// <returns>Returns the IModelBinder object</returns>
        public override IModelBinder GetBinder()
        {
            // Each GetBinder call creates a fresh binder and copies the key into it.
            return new SessionModelBinder { Key = Key };
        }

        #endregion

        #region SessionModelBinder Class

        /// <summary>
        /// Represents a session variable model binder
        /// </summary>
        private class SessionModelBinder : DefaultModelBinder
        {
            public SessionModelBinder()
            {
                // Copies every globally registered binder into a private dictionary, so changing
                // DefaultBinder below affects only this binder's lookups and leaves
                // ModelBinders.Binders unchanged.
                Binders = new ModelBinderDictionary();

                foreach (var binder in ModelBinders.Binders)
                {
                    Binders.Add(binder);
                }

                // Making this instance the fallback means nested properties and elements that have
                // no specific binder are also bound by this class, so the session and
                // SessionPropertyBind handling applies at every level.
                Binders.DefaultBinder = this;
            }

            public string Key { get; set; }

            protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
            {
                // Returns null instead of throwing when either context is missing.
                if (controllerContext == null || bindingContext == null)
                {
                    return null;
                }

                // A null or empty key skips the session lookup and falls back to base creation of
                // a new instance.
                if (!string.IsNullOrEmpty(Key))
                {
                    object savedModelObject = controllerContext.HttpContext.Session[Key];
                    // The stored object is reused only when it is non-null and assignable to the
                    // requested type. For example, a derived type stored for a base-typed
                    // parameter is accepted, while an unrelated type falls through to
                    // base.CreateModel.
                    if (savedModelObject != null && modelType.IsAssignableFrom(savedModelObject.GetType()))
                    {
                        Binders.DefaultBinder = this;
                        return savedModelObject;
                    }
                }

                return base.CreateModel(controllerContext, bindingContext, modelType);
            }

            protected override object GetPropertyValue(ControllerContext controllerContext, ModelBindingContext bindingContext, PropertyDescriptor propertyDescriptor, IModelBinder propertyBinder)
            {
                // If the property carries SessionPropertyBindAttribute, its value is bound by
                // BindSessionPropertyModel instead of the normal property binder.
                var be = propertyDescriptor.Attributes.OfType<SessionPropertyBindAttribute>();
                if (be.Any())
                {
                    return BindSessionPropertyModel(controllerContext, bindingContext);
                }

                return base.GetPropertyValue(controllerContext, bindingContext, propertyDescriptor, propertyBinder);
            }

            private object BindSessionPropertyModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
            {
                // Looks for an IEnumerable<T> interface on the property type. For a List<Foo>,
                // seqType is IEnumerable<Foo> and etype is Foo.
                var seqType = bindingContext.ModelType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                if (seqType != null)
                {
                    var etype = seqType.GetGenericArguments()[0];
                    var enType = typeof(IEnumerable<>).MakeGenericType(etype);
                    if (enType == seqType)
                    {
                        var idx = 0;
                        // Expects the property's current value to be present. Each existing
                        // element is bound in place under a sub-name such as prefix[0], prefix[1],
                        // and shares ModelState, the property filter and the value provider with
                        // the parent.
                        foreach (var element in (IEnumerable)bindingContext.Model)
                        {
                            var subIndex = CreateSubIndexName(bindingContext.ModelName, idx);
                            var subContext = new ModelBindingContext
                            {
                                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => element, etype),
                                ModelName = subIndex,
                                ModelState = bindingContext.ModelState,
                                PropertyFilter = bindingContext.PropertyFilter,
                                ValueProvider = bindingContext.ValueProvider
                            };

                            // The element binder comes from this binder's private dictionary, so
                            // elements with no specific binder go through this class again.
                            IModelBinder elementBinder = Binders.GetBinder(etype);
                            elementBinder.BindModel(controllerContext, subContext);
                            idx++;
                        }

                        // Returns the same collection instance, so the property keeps its object
                        // and its element count is never changed here.
                        return bindingContext.Model;
                    }
                }

                // Properties that are not sequences are bound as a whole by this binder, using the
                // property's own context.
                return BindModel(controllerContext, bindingContext);
            }
        }

        #endregion
    }
}
