using UnityEngine;
using System;
using Sqo;
using Mono.Data.Sqlite;
using System.Data;
using factoryFramework.database;


namespace factoryFramework.database
{
    /// <summary>
    /// Use to save your data classes
    /// </summary>
    [Serializable]
    public class DBDataAbstract
    {
        /// <summary>
        /// En: Containing table level. Sometimes used to delete all rows affected to some level.
        /// Ru: Содержит данные об игровом уровне. Используется для удаления данных относящийся только к определенному уровню
        /// </summary>
        public int level;

        /// <summary>
        /// En: Ordinal identifier
        /// Ru: Порядковый идентификатор сохраняемого объекта. Для случаев когда нужно хранить множество объектов одного класса
        /// </summary>
        [Sqo.Attributes.Index]
        public int OID = -1;

        /// <summary>
        /// Конструктор DBDataAbstract. По умолчанию использует текущий игровой уровень.
        /// </summary>
        public DBDataAbstract()
        {
            level = LevelController.currentLevel;
        }

        /// <summary>
        /// Конструктор DBDataAbstract. Использует заданный игровой уровень.
        /// </summary>
        /// <param name="level">Игровой уровень</param>
        public DBDataAbstract(int level)
        {
            this.level = level;
        }

        /// <summary>
        /// Заполняет класс данных из базы данных.
        /// </summary>
        /// <param name="reader">SQLite curosor</param>
        public virtual void Fill(SqliteDataReader reader)
        {
            OID = reader.GetInt32(0);
            level = reader.GetInt32(1);
        }

        /// <summary>
        /// Получить строку для обновления записи
        /// </summary>
        [Sqo.Attributes.Ignore]
        public virtual string UpdateParamsStringQueryPart
        {
            get
            {
                return string.Format(ReadyToFillParamsStringQueryPart, level);
            }
        }

        /// <summary>
        /// Сокращённое представление строки для вставки записи
        /// </summary>
        public virtual string ReadyToFillParamsStringQueryPart
        {
            get
            {
                return @"Level = {0}, ";
            }
        }

        /// <summary>
        /// Получить строку признаков для вставки в таблицу
        /// </summary>
        public virtual string ParamsListStringQueryPart
        {
            get
            {
                return @"Level, ";
            }
        }

        /// <summary>
        /// Получить строку с форматированными данными для записи в таблицу
        /// </summary>
        public virtual string ParamsFillListStringQueryPart
        {
            get
            {
                return level.ToString() + ",";
            }
        }

        /// <summary>
        /// Не используется. Метод вызывается после обновления данных таблицы.
        /// </summary>
        public virtual void UpdateTable()
        {

        }

        /// <summary>
        /// Экранирует кавычки в строковом значении для вставки в SQL-литерал
        /// </summary>
        protected static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
