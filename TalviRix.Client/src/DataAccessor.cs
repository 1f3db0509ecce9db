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

        private static readonly string connect_string = $"Filename={db_file}; Password={Bag.AppId}";

        public ILiteDbEntity FindOne<ILiteDbEntity>(ObjectId id = null)
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var document = db.GetCollection<ILiteDbEntity>();

                return (id == null
                    ? document.FindAll().FirstOrDefault()
                    : document.FindById(id));
            }
        }

        public IReadOnlyCollection<ILiteDbEntity> FindAll<ILiteDbEntity>()
        {
            using (var db = new LiteDatabase(connect_string))
            {
                ILiteDbEntity[] items = db.GetCollection<ILiteDbEntity>().FindAll().ToArray();

                return items;
            }
        }

        // A list or array is no ILiteDbMember, so it binds to the overload below.
        public bool Upsert<ILiteDbEntity>(ILiteDbEntity entity) where ILiteDbEntity : Models.ILiteDbMember
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var document = db.GetCollection<ILiteDbEntity>();
                return document.Upsert(entity);
            }
        }


        public void Upsert<ILiteDbEntity>(IEnumerable<ILiteDbEntity> entities)
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var document = db.GetCollection<ILiteDbEntity>();
                document.Upsert(entities);
            }
        }

        public bool Delete<TEntity>(BsonValue docId) where TEntity : class
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collection = db.GetCollection<TEntity>();

                var n = collection.Delete(docId);

                return n;
            }
        }

        public IEnumerable<T> Where<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            using (var db = new LiteDatabase(connect_string))
            {
                var collections = db.GetCollection<T>();

                var where = collections.Query().Where(predicate).ToArray();

                return where;
            }
        }
    }
}
