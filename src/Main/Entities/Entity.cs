using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Window;
using SFML.Graphics;

namespace YourBeatingHeart.Main.Entities
{
    public abstract class Entity
    {
        /// <summary>
        /// underlying position
        /// </summary>
        public Vector2f _position;
        /// <summary>
        /// underlying layer value. Use the Layer property to make sure the entity is in the right layer list.
        /// </summary>
        public int _layer;

        public abstract void Update(float elapsedTime);
        public abstract void Draw(RenderTarget renderTarget);

        /// <summary>
        /// Game object that the Entity was created with.
        /// </summary>
        public Game Game { get; private set; }
        /// <summary>
        /// Position of the Entity
        /// </summary>
        public Vector2f Position
        {
            get
            {
                return _position;
            }
            private set
            {
                _position = value;
            }
        }
        /// <summary>
        /// Layer of the Entity.
        /// Changing the value of the Layer while the entity has been added to an EntityList is NOT allowed and will throw an exception.
        ///  This means that Entities cannot go from one layer to another after it's been added to an EntityList (not even after a Removed call). 
        /// </summary>
        public int Layer
        {
            get
            {
                return _layer;
            }
            protected set
            {
                if (IsAdded)
                    throw new InvalidOperationException("You cannot change the layer while the object is in an EntityList.");

                _layer = value;
            }
        }
        /// <summary>
        /// Whether this Entity is still in an EntityList.
        /// 
        /// NOTE: This value is not changed instantly after calling EntityList.Remove(Entity)! 
        /// There are actually two lists, one for enabling/disabling entities. A delay is added between calls to Entity.Added and Entity.Removed to improve throughput when you add/remove many objects in bulk.
        /// </summary>
        public bool IsAdded { get; private set; }
        /// <summary>
        /// Whether or not to remove this Entity in the next frame. This bool must be implemented in Update()
        /// </summary>
        public bool MarkedForRemoval { get; private set; }

        protected Entity(Game game, Vector2f position, float rotation = 0)
        {
            this.Game = game;
            this.IsAdded = false;
            this.Position = position;
            this._layer = 0;
        }

        /// <summary>
        /// Callback for when this is added to an EntityList.
        /// 
        /// NOTE: Not added instantly after calling EntityList.Add, a delay might be added to improve throughput when adding/removing many objects in bulk.
        /// </summary>
        public virtual void Added()
        {
            this.IsAdded = true;
        }
        /// <summary>
        /// Callback for when this is removed from an EntityList.
        /// 
        /// NOTE: Not disabled instantly after calling EntityList.Remove, a delay might be added to improve throughput when adding/removing many objects in bulk.
        /// </summary>
        public virtual void Removed()
        {
            this.IsAdded = false;
        }

        /// <summary>
        /// Moves the entity by X, Y. Simply calls Set()
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <returns></returns>
        public virtual bool Move(float dx, float dy)
        {
            return Set(Position.X + dx, Position.Y + dy);
        }
        /// <summary>
        /// Sets Position to the given position.
        /// </summary>
        /// <param name="position">new position</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool Set(Vector2f vector)
        {
            return Set(vector.X, vector.Y);
        }
        /// <summary>
        /// Sets Position to the given coordinates. Movement can fail if, for example, the new location would collide with a wall or the entity took too long to move.
        /// </summary>
        /// <param name="x">new x</param>
        /// <param name="y">new y</param>
        /// <returns>true if successful, false otherwise</returns>
        public virtual bool Set(float x, float y)
        {
            this._position.X = x;
            this._position.Y = y;
            return true;
        }

        /// <summary>
        /// Call this method to remove the object from the list in the next frame.
        /// </summary>
        public void MarkForRemoval()
        {
            this.MarkedForRemoval = true;
        }
    }
}
