/*
 * Reads and writes entities in the password-protected LiteDB file data.db in the user work folder,
 * which is the same file App.SetVimax seeds on first run. Every method opens its own LiteDatabase
 * and disposes it before returning, so no connection stays open between calls and results are
 * turned into arrays first. The collection used is chosen by the entity type.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace TalviRix.Client
{
    public class DataAccessor
    {
        private static readonly string db_file = Path.Combine(Bag.WorkFolder, "data.db");

        /// <summary>
        /// The password is Bag.AppId, so the bundled database copied on first run has to open with
        /// that same password.
        /// </summary>
        private static readonly string connect_string = $"Filename={db_file}; Password={Bag.AppId}";

        /// <summary>
        /// With no id, it returns the first document in the collection, or default when the
        /// collection is empty. With an id, it returns the FindById match, or default.
        /// </summary>
        public TEntity FindOne<TEntity>(ObjectId id = null)
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<TEntity>();

                return (id == null
                    ? collection.FindAll().FirstOrDefault()
                    : collection.FindById(id));
            }
        }

        public IReadOnlyCollection<TEntity> FindAll<TEntity>()
        {
            using (var db = new LiteDatabase(connect_string))
            {
                return db.GetCollection<TEntity>().FindAll().ToArray();
            }
        }

        // A list or array is no ILiteDbMember, so it binds to the overload below.
        public bool Upsert<TEntity>(TEntity entity) where TEntity : Models.ILiteDbMember
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<TEntity>();
                // LiteDB returns true when the document was inserted and false when an existing
                // one was updated.
                return collection.Upsert(entity);
            }
        }


        /// <summary>
        /// The count returned by LiteDB's batch Upsert is discarded; an empty sequence writes
        /// nothing.
        /// </summary>
        public void Upsert<TEntity>(IEnumerable<TEntity> entities)
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<TEntity>();
                collection.Upsert(entities);
            }
        }

        public bool Delete<TEntity>(BsonValue docId) where TEntity : class
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<TEntity>();

                // Returns false when no document has that id.
                return collection.Delete(docId);
            }
        }

        public IEnumerable<T> Where<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<T>();

                // ToArray runs the query while the database is still open; a lazy query returned
                // from here would run after the database was disposed.
                return collection.Query().Where(predicate).ToArray();
            }
        }
    }
}
