/*
 * Defines part of the partial App class, with only an empty public constructor.
 */
namespace IFCoutCloudMain
{
    public partial class App 
    {
        public App()
        {
        }
    }
}
