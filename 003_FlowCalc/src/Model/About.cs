/*
 * Holds four text values about the program (author, product, version and address), all set
 * together by the constructor and each writable afterwards.
 */
namespace FlowCalc.Model
{
    public class About
    {
        public string Author { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
        public string Address { get; set; }

        public About(string author, string product, string version, string address)
        {
            this.Author = author;
            this.Product = product;
            this.Version = version;
            this.Address = address;
        }
    }
}
