// Stand-in for the decoder of the program's hidden strings: it decodes nothing and hands back
// what it is given (a number as its digits).
namespace RenveLix
{
    public static class Blade_IOuk
    {
        public static string o6JuNofyzO9xWRhW36(string text, int key)
        {
            return text;
        }
    }
}

namespace btFy13pd5uf4WC4h18
{
    public static class kgbOBx7BanbFa22Hp9
    {
        public static string ol99ukmDA(int id)
        {
            return id.ToString();
        }
    }
}
