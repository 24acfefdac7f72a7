/*
 * Keeps entities grouped by layer in a SortedDictionary and updates or draws them in ascending
 * layer order, so lower layers are drawn first and end up underneath. While ForEach is
 * enumerating, lockCounter is above zero and Add, AddRange, Remove and RemoveRange only queue
 * their entities. The queues are applied at the start of the next ForEach or CreateCopy that runs
 * unlocked, adds before removes. Count reflects only changes already applied, not queued ones.
 */
using System;
using System.Collections.Generic;
using YourBeatingHeart.Main.Entities;
using SFML.Graphics;

namespace YourBeatingHeart.Main.Entities
{
    public class EntityList<TEntity>
        where TEntity:Entity
    {
        protected int lockCounter;
        /// <summary>
        /// Only layers holding at least one entity have a key; InternalRemove deletes a layer's
        /// list once it empties.
        /// </summary>
        protected SortedDictionary<int, List<TEntity>> entityLayerDictionary;
        protected List<TEntity> addList;
        protected List<TEntity> removeList;
        
        private uint _count;

        protected bool IsLocked { get { return lockCounter > 0; } }
        public uint Count { get { return _count; } }

        public EntityList()
        {
            entityLayerDictionary = new SortedDictionary<int, List<TEntity>>();
            addList = new List<TEntity>();
            removeList = new List<TEntity>();
            lockCounter = 0;
            _count = 0;
        }

        public void Add(TEntity entity)
        {
            if (this.IsLocked)
                addList.Add(entity);
            else
                InternalAdd(entity);
        }

        public void AddRange(IEnumerable<TEntity> collection)
        {
            if (this.IsLocked)
                addList.AddRange(collection);
            else
            {
                foreach (TEntity entity in collection)
                {
                    InternalAdd(entity);
                }
            }
        }

        /// <summary>
        /// When locked, the entity is also flagged with MarkForRemoval; RemoveRange does not set
        /// that flag.
        /// </summary>
        public void Remove(TEntity entity)
        {
            if (this.IsLocked)
            {
                removeList.Add(entity);
                entity.MarkForRemoval();
            }
            else
                InternalRemove(entity);
        }

        public void RemoveRange(IEnumerable<TEntity> collection)
        {
            if (this.IsLocked)
                removeList.AddRange(collection);
            else
            {
                foreach (TEntity entity in collection)
                {
                    InternalRemove(entity);
                }
            }
        }
        
        /// <summary>
        /// Reads entity.Layer at insertion; since Entity.Layer throws once the entity is added,
        /// that key stays valid for removal. Adding the same entity twice stores it twice and
        /// counts 2.
        /// </summary>
        private void InternalAdd(TEntity entity)
        {
            if (!entityLayerDictionary.ContainsKey(entity.Layer))
                entityLayerDictionary.Add(entity.Layer, new List<TEntity>());

            entityLayerDictionary[entity.Layer].Add(entity);
            entity.Added();
            _count += 1;
        }

        /// <summary>
        /// Also cancels a pending queued add for the entity. An entity not found in its layer's
        /// list is ignored, so Count and Removed() change only on a real removal.
        /// </summary>
        private void InternalRemove(TEntity entity)
        {
            addList.Remove(entity);
            if (!entityLayerDictionary.ContainsKey(entity.Layer))
                return;

            List<TEntity> list = entityLayerDictionary[entity.Layer];
            if (!list.Remove(entity))
                return;

            if (list.Count == 0)
                entityLayerDictionary.Remove(entity.Layer);
            _count -= 1;

            entity.Removed();
        }

        public void Update(float elapsedTime)
        {
            ForEach((entity) =>
            {
                entity.Update(elapsedTime);
            });
        }

        public void Draw(RenderTarget renderTarget)
        {
            ForEach((entity) =>
            {
                entity.Draw(renderTarget);
            });
        }

        /// <summary>
        /// Updates any remaining changes and then calls a function for every entity in the list.
        /// NOTE: You probably only want to use method this with very small functions.
        /// </summary>
        /// <param name="function"></param>
        public void ForEach(Action<TEntity> function)
        {
            // Pending changes are flushed before locking; inside a nested ForEach the counter is
            // already above zero, so UpdateLists does nothing and the changes wait for a later
            // call.
            UpdateLists();
            // The lock keeps Add and Remove calls made by the callback from changing the
            // dictionary or a layer list mid-enumeration, which the enumerators do not allow.
            lockCounter++;
            foreach (int layer in entityLayerDictionary.Keys)
            {
                entityLayerDictionary[layer].ForEach(function);
            }
            lockCounter--;
        }

        /// <summary>
        /// Also updates any remaining changes. Do NOT use this in a loop!
        /// </summary>
        /// <returns>a copy of the SortedDictionary with layers as the keys and a List of Entities as the values.</returns>
        public SortedDictionary<int, List<TEntity>> CreateCopy()
        {
            UpdateLists();
            // Only the dictionary is new; its values are the same List instances, so changing a
            // list in the copy changes this EntityList too.
            return new SortedDictionary<int, List<TEntity>>(entityLayerDictionary);
        }

        protected void UpdateLists()
        {
            if (lockCounter > 0)
                return;

            if (addList.Count > 0)
            {
                foreach (TEntity entity in addList)
                {
                    InternalAdd(entity);
                }
                addList.Clear();
            }
            // Removes run after adds, so an entity both added and removed while locked ends up
            // absent, with Added and Removed each called once.
            if (removeList.Count > 0)
            {
                foreach (TEntity entity in removeList)
                {
                    InternalRemove(entity);
                }
                removeList.Clear();
            }
        }
    }
}
