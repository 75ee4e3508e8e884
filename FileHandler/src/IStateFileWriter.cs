/*
 * Contract for recording one state message line, implemented by StateFileWriter with a daily file.
 */
namespace FileHandler
{
    public interface IStateFileWriter
    {
        void WriteState(string msgLine);
    }
}
