// Stand-in for the store bridge: writes the product it is asked to show and opens nothing.
namespace LabCave;

public static class Bridge
{
    public static void viewStoreProduct(string product) => System.Console.WriteLine("viewStoreProduct: " + product);
}
