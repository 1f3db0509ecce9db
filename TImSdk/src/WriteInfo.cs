/*
 * The static Write method takes a text argument and returns without producing any output.
 */
namespace TImSdk
{
    public class WriteInfo 
    {
        public static void Write(string info)
        {
          
        }


    }
}
