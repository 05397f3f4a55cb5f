/*
 * Gives game items a common base whose identity, display strings, sprites, grade and tag all
 * forward to a prototype model that each subclass supplies through Prototype. Subclasses hold
 * per-instance state, such as counts, on top of that shared data and may override any forwarding
 * property.
 */
using System;
using UnityEngine;
using DataSim;
using FendaTix;

namespace IxvaZo {
    public abstract class GameProperty : IGameProperty
    {
        /// <summary>
        /// Instance id that InsID reports for any prototype marked Singleton.
        /// </summary>
        public const int SingleInsID = 0;

        public int ProtoID
        {
            get { return Prototype.ProtoID; }
        }

        public QsType DataType
        {
            get { return Prototype.DataType; }
        }

        public virtual int InsID
        {
            get
            {
                if (Prototype.Singleton)
                {
                    return SingleInsID;
                }
                throw new NotImplementedException();
            }
            set { throw new NotImplementedException(); }
        }

        public virtual string Name
        {
            get { return Prototype.Name; }
        }

        public virtual string Desc
        {
            get { return Prototype.Desc; }
        }

        public virtual string UISpriteName
        {
            get { return Prototype.UISpriteName; }
        }

        public virtual string UISpriteSmall
        {
            get { return Prototype.UISpriteSmall; }
        }

        public virtual string UIFrameName
        {
            get { return Prototype.UIFrameName; }
        }

        public virtual int ColorGrade
        {
            get { return Prototype.ColorGrade; }
        }

        public virtual string Tag
        {
            get { return Prototype.Tag; }
        }

        /// <summary>
        /// Every forwarding property reads through this getter on each access, so it must return a
        /// model before any of them is used.
        /// </summary>
        public abstract IBaseModel Prototype { get; }

        /// <summary>
        /// Overridable hooks with no default behaviour, for subclasses that react to being added to
        /// or removed from an asset.
        /// </summary>
        public virtual void OnAddToAsset()
        {

        }

        public virtual void OnRemoveFromAsset()
        {
 
        }
    }
}
