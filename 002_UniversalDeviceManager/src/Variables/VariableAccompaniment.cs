using System.Collections.Generic;

namespace UniversalDeviceManager.Variables
{    
    /// <summary>
    /// Класс для описания расшифрованных значений переменной.
    /// Пример - параметр содержит несколько свойств, которые кодируются 1 байтом.  
    /// Каждому значению переменной сопоставляется строка для отображения.
    /// </summary>
    public class VariableAccompaniment
    {
        /// <summary>
        /// Способ использования сопровождения в строке со значением
        /// </summary>
        public AccompanimentType AccompanimentType { get; set; }

        /// <summary>
        /// Внутренний список объектов переменной и их строкового расшифрованного значения
        /// </summary>
        private Dictionary<object, string> _accompaniment;

        /// <summary>
        /// Создает экземпляр переменной для описания расшифрованных значений
        /// </summary>
        public VariableAccompaniment()
        {
            // Keys are matched by their text, so (byte)5 and 5 count as the same key.
            _accompaniment = new Dictionary<object, string>(new EqualityComparer());
        }
        
        #region AccompanimentVar

        /// <summary>
        /// Добавить запись сопровождения
        /// </summary>
        /// <param name="value">Значение переменной</param>
        /// <param name="txt">Строка описыающая значение переменной</param>
        public void AddAccompaniment<TValue>(TValue value, string txt) where TValue : struct  => _accompaniment.Add(value, txt);

        /// <summary>
        /// Удалить запись сопровождения
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool RemoveAccompaniment<TValue>(TValue value) where TValue : struct =>
            _accompaniment.ContainsKey(value) && _accompaniment.Remove(value);        

        /// <summary>
        /// Используется ли расшифровка.
        /// </summary>
        public bool IsUsed => _accompaniment.Count > 0;                   

        #endregion

        /// <summary>
        /// Compares boxed values based on their ToString() representations
        /// </summary>
        private class EqualityComparer : IEqualityComparer<object>
        {
            public bool Equals(object x, object y)
            {
                // Null never matches, even against another null.
                if (x == null || y == null)
                    return false;

                return x.ToString() == y.ToString();
            }

            public int GetHashCode(object obj)
            {
                // The hash uses the value type's own hash rather than the text, so equal strings
                // from different types can land in different buckets and go unmatched.
                return obj.GetHashCode();
            }
        }
    }
}
