// Stand-in for the Siaqodb object database: a small in-memory object store.
// Objects are kept in one table per exact runtime type; nothing is written to disk.
// Query<T>() returns a snapshot of the objects stored as type T, so the ordinary
// LINQ-to-Objects operators (Where, Count, Any, DefaultIfEmpty, First, ...) work on it.
using System;
using System.Collections.Generic;
using Sqo.Transactions;

namespace Sqo
{
    public class Siaqodb
    {
        private readonly Dictionary<Type, List<object>> tables = new Dictionary<Type, List<object>>();
        private readonly object gate = new object();
        private bool closed;

        /// <summary>Folder the database would live in; kept only for information (the store is in memory).</summary>
        public string Path { get; private set; }

        public Siaqodb()
        {
        }

        public Siaqodb(string path)
        {
            Path = path;
        }

        /// <summary>Stores an object (once; storing the same instance again keeps a single entry).</summary>
        public void StoreObject(object obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            lock (gate)
            {
                CheckOpen();
                List<object> table;
                if (!tables.TryGetValue(obj.GetType(), out table))
                {
                    table = new List<object>();
                    tables.Add(obj.GetType(), table);
                }
                if (!ContainsReference(table, obj)) table.Add(obj);
            }
        }

        /// <summary>The objects stored as type T, as a snapshot taken now.</summary>
        public IEnumerable<T> Query<T>()
        {
            lock (gate)
            {
                CheckOpen();
                var result = new List<T>();
                List<object> table;
                if (tables.TryGetValue(typeof(T), out table))
                {
                    foreach (var o in table) result.Add((T)o);
                }
                return result;
            }
        }

        /// <summary>Removes the object from the store. An object that is not stored is left alone.</summary>
        public void Delete(object obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            lock (gate)
            {
                CheckOpen();
                List<object> table;
                if (!tables.TryGetValue(obj.GetType(), out table)) return;
                for (int i = 0; i < table.Count; i++)
                {
                    if (ReferenceEquals(table[i], obj))
                    {
                        table.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the whole table of the type. With a transaction the removal happens when it is committed.
        /// </summary>
        public void DropType(Type type, ITransaction transaction)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            lock (gate) CheckOpen();
            var tx = transaction as Transaction;
            if (transaction != null && tx == null)
                throw new ArgumentException("The transaction was not started by this database.", nameof(transaction));
            if (tx != null)
            {
                tx.Enqueue(this, () => DropTypeNow(type));
            }
            else
            {
                DropTypeNow(type);
            }
        }

        private void DropTypeNow(Type type)
        {
            lock (gate)
            {
                CheckOpen();
                tables.Remove(type);
            }
        }

        /// <summary>Nothing is buffered on the way to disk; kept for the callers.</summary>
        public void Flush()
        {
            lock (gate) CheckOpen();
        }

        /// <summary>One entry per type that currently has a table in the store.</summary>
        public List<MetaType> GetAllTypes()
        {
            lock (gate)
            {
                CheckOpen();
                var result = new List<MetaType>();
                foreach (var type in tables.Keys) result.Add(new MetaType(type));
                return result;
            }
        }

        public ITransaction BeginTransaction()
        {
            lock (gate) CheckOpen();
            return new Transaction(this);
        }

        /// <summary>Closes the database; any later call on it throws.</summary>
        public void Close()
        {
            lock (gate) closed = true;
        }

        private void CheckOpen()
        {
            if (closed) throw new InvalidOperationException("The database is closed.");
        }

        private static bool ContainsReference(List<object> table, object obj)
        {
            for (int i = 0; i < table.Count; i++)
                if (ReferenceEquals(table[i], obj)) return true;
            return false;
        }

        private sealed class Transaction : ITransaction
        {
            private readonly Siaqodb owner;
            private readonly List<Action> pending = new List<Action>();
            private bool finished;

            public Transaction(Siaqodb owner)
            {
                this.owner = owner;
            }

            public void Enqueue(Siaqodb db, Action action)
            {
                if (!ReferenceEquals(db, owner))
                    throw new ArgumentException("The transaction was not started by this database.");
                if (finished) throw new InvalidOperationException("The transaction is already committed.");
                pending.Add(action);
            }

            public void Commit()
            {
                if (finished) throw new InvalidOperationException("The transaction is already committed.");
                finished = true;
                foreach (var action in pending) action();
                pending.Clear();
            }
        }
    }

    /// <summary>Describes one stored type. Name is the assembly-qualified type name, so Type.GetType(Name) finds it.</summary>
    public class MetaType
    {
        internal MetaType(Type type)
        {
            Name = type.AssemblyQualifiedName;
        }

        public string Name { get; private set; }
    }
}
