/*
 * Base of the component objects: the constructor gives each one a fresh InstanceId and copies it
 * into Id, and a zero InstanceId marks the object disposed. Dispose runs the event system's
 * destroy step and then OnDisposed. It then either hands a pooled object back to the object pool
 * or detaches a plain one from its parent. Only Id is written to BSON.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    [BsonIgnoreExtraElements]
    public class Component : IDisposable
    {
        [BsonIgnore]
        public long InstanceId { get; protected set; }

        [BsonIgnore]
        private bool isFromPool;

        /// <summary>
        /// A pooled component gets a new InstanceId each time it is fetched again.
        /// </summary>
        [BsonIgnore]
        public bool IsFromPool
        {
            get => this.isFromPool;
            set
            {
                this.isFromPool = value;
                // Setting the flag on a disposed object, whose InstanceId is 0, gives it a new
                // InstanceId; a live object keeps its own.
                if (value && this.InstanceId == 0)
                {
                    this.InstanceId = IdGenerater.GenerateInstanceId();
                }
            }
        }

        [BsonIgnore]
        public bool IsDisposed => this.InstanceId == 0;

        [BsonIgnoreIfDefault]
        [BsonDefaultValue(0L)]
        [BsonElement]
        public long Id { get; set; }

        [BsonIgnore]
        public Component Parent { get; set; }

        [BsonIgnore]
        public Entity Entity => this.Parent as Entity;

        public Component()
        {
            this.InstanceId = IdGenerater.GenerateInstanceId();
            this.Id = this.InstanceId;
        }

        public T GetParent<T>() where T : Component
        {
            return this.Parent as T;
        }

        public virtual void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            Game.EventSystem.Destroy(this);
            // Cleared before OnDisposed, so IsDisposed is already true there and a second Dispose
            // call returns at once.
            this.InstanceId = 0;
            this.OnDisposed();

            if (this.IsFromPool)
            {
                Game.ObjectPool.Recycle(this);
            }
            else
            {
                this.Parent = null;
            }
        }

        protected virtual void OnDisposed()
        {
        }
    }
}
