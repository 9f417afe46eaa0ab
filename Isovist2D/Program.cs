/*
 * Gets the GPUIsovistField instance, then waits for a line of console input before exiting.
 */
using Newtonsoft.Json;
using Tektosyne.Geometry;

namespace ZalmeVan.Isovist2D
{
    class Program
    {
        static void Main(string[] args)
        {
            GPUIsovistField instance = GPUIsovistField.GetInstance();
            System.Console.ReadLine();
        }
    }
}
