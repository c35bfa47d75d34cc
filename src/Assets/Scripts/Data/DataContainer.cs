/*
 * Base for the data-file containers. Each subclass passes its file name, and through the
 * self-referencing TContainer parameter LoadFromDisk deserializes a whole container of that
 * subclass and copies its Data array.
 */
using Assets.Scripts.Serialization;

namespace Assets.Scripts.Data
{
    public abstract class DataContainer<TContainer, T>
        where TContainer : DataContainer<TContainer, T>
        where T : class
    {
        private readonly string _fileName;

        public T[] Data;

        protected DataContainer(string fileName)
        {
            _fileName = fileName;
        }

        public DataContainer<TContainer, T> LoadFromDisk()
        {
            var loader = new DataFileReader("Unused");
            var result = loader.LoadData<TContainer>(_fileName);
            // A null result from the reader gives an empty array instead of leaving Data unset.
            Data = result == null
                ? new T[0]
                : result.Data;

            // Returning this lets callers chain, as in new ActorsContainer().LoadFromDisk().Data.
            return this;
        }
    }
}
