/*
 * Generic JSON conversion: Deserialize builds a T, Serialize writes any object.
 */
namespace ScannerSignerDesktopClient.Json
{
    public interface IJson
    {
        T Deserialize<T>(string json);
        string Serialize(object obj);
    }
}
