/*
 * Runtime holding of a countable item: the maximum count comes from the shared MediumModel, while
 * Number is this holding's own count.
 */
using UnityEngine;
using FendaTix;

namespace IxvaZo
{
    // A basic data refer to a simple medium model
    public class MediumData : GameProperty, ICountable
    {
        private MediumModel Model;

        public MediumData(MediumModel model)
        {
            this.Model = model;
        }

        public override IBaseModel Prototype
        {
            get { return this.Model; }
        }

        public int NumberMax
        {
            get { return this.Model.NumberMax; }
        }


        /// <summary>
        /// This setter does not limit the value to NumberMax.
        /// </summary>
        public int Number
        {
            get;
            set;
        }
    }
}
