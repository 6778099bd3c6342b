/*
 * Holds a value and, each time it changes, calls the registered observers with a fixed source item
 * rather than the value itself. Reading Value before the first set throws, and an observer added
 * after a set is called at once.
 */
namespace Photon.MmoDemo.Client
{
    using System;

    using UnityEngine;


    public sealed class BroadcastingProperty<PropertyType, ItemType> where ItemType : class
    {
        private event Action<ItemType> OnChanged;

        private PropertyType property;

        private ItemType source;

        public bool HasBeenSet { get; set; }

        public BroadcastingProperty(ItemType source)
        {
            this.source = source;
        }

        public void AddObserver(Action<ItemType> observer)
        {
            this.OnChanged += observer;
            // A late observer gets an immediate call so it need not wait for the next change to
            // learn the current state.
            if (this.HasBeenSet)
            {
                observer(this.source);
            }
        }

        public void RemoveObserver(Action<ItemType> observer)
        {
            this.OnChanged -= observer;
        }

        public void ForceBroadcast()
        {
            if (this.OnChanged != null)
            {
                this.OnChanged(this.source);
            }
        }

        public PropertyType LastValue { get; private set; }

        public PropertyType Value
        {
            get
            {
                if (!this.HasBeenSet)
                {
                    throw new InvalidOperationException("trying to get a broadcasting property .Value of type " + typeof(PropertyType) + " before it has been set");
                }

                return this.property;
            }

            set
            {
                // The first set always broadcasts, even when the new value equals the default (for
                // example 0 on an int property). Later sets broadcast only when object.Equals
                // reports a change.
                if (!object.Equals(this.property, value) || !this.HasBeenSet)
                {
                    this.HasBeenSet = true;
                    // LastValue receives the prior value, which is the type's default before the
                    // first set.
                    this.LastValue = this.property;

                    this.property = value;
                    this.ForceBroadcast();
                }
            }
        }

        public override string ToString()
        {
            if (!this.HasBeenSet)
            {
                return "(null)";
            }

            return this.Value.ToString();
        }
    }
}
