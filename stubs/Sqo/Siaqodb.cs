// Stand-in for the Siaqodb object database: a small object store kept in the folder given to new Siaqodb(path).
// Objects are kept in one table per exact runtime type. Each table is one XML file in that folder (the type's
// full name + ".xml", written by DataContractSerializer with every object tagged with its type), read when the
// store is opened and rewritten by each StoreObject, Delete, DropType and Flush. new Siaqodb() stays in memory.
// Query<T>() returns a snapshot of the objects stored as type T, so the ordinary
// LINQ-to-Objects operators (Where, Count, Any, DefaultIfEmpty, First, ...) work on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Sqo.Transactions;

namespace Sqo
{
    public class Siaqodb
    {
        private readonly Dictionary<Type, List<object>> tables = new Dictionary<Type, List<object>>();
        private readonly object gate = new object();
        private bool closed;

        /// <summary>Folder the database lives in; null keeps it in memory.</summary>
        public string Path { get; private set; }

        public Siaqodb()
        {
        }

        public Siaqodb(string path)
        {
            Path = path;
            if (!Directory.Exists(path)) return;
            foreach (var file in Directory.GetFiles(path, "*.xml"))
                using (var stream = File.OpenRead(file))
                    foreach (var obj in (List<object>)Serializer().ReadObject(stream))
                        StoreNow(obj);
        }

        /// <summary>Stores an object (once; storing the same instance again keeps a single entry).</summary>
        public void StoreObject(object obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            lock (gate)
            {
                CheckOpen();
                StoreNow(obj);
                Save();
            }
        }

        private void StoreNow(object obj)
        {
            List<object> table;
            if (!tables.TryGetValue(obj.GetType(), out table))
            {
                table = new List<object>();
                tables.Add(obj.GetType(), table);
            }
            if (!ContainsReference(table, obj)) table.Add(obj);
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
                        Save();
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
                Save();
            }
        }

        /// <summary>Writes every table to the folder (each change already does).</summary>
        public void Flush()
        {
            lock (gate)
            {
                CheckOpen();
                Save();
            }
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

        /// <summary>Writes one file per table and removes the files of tables that are gone.</summary>
        private void Save()
        {
            if (Path == null) return;
            Directory.CreateDirectory(Path);
            foreach (var file in Directory.GetFiles(Path, "*.xml"))
                if (!tables.Keys.Any(t => FileOf(t) == file)) File.Delete(file);
            foreach (var table in tables)
                using (var stream = File.Create(FileOf(table.Key)))
                    Serializer().WriteObject(stream, table.Value);
        }

        private string FileOf(Type type)
        {
            return System.IO.Path.Combine(Path, type.FullName + ".xml");
        }

        private static DataContractSerializer Serializer()
        {
            return new DataContractSerializer(typeof(List<object>), new DataContractSerializerSettings { DataContractResolver = new TypeNames() });
        }

        /// <summary>Tags each object with its type's full name and assembly, so any stored type reads back.</summary>
        private sealed class TypeNames : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace)) return true;
                var names = new XmlDictionary();
                typeName = names.Add(type.FullName);
                typeNamespace = names.Add(type.Assembly.GetName().Name);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null) ?? Type.GetType(typeName + ", " + typeNamespace);
            }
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
