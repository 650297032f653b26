/*
 * Carries a file path, an owner password and an ignore-existence flag.
 */
namespace TorreDor {
    internal class FileProperty {
        public string Path { get; set; }
        public string OwnerPassword { get; set; }
        public bool IgnoreExistence { get; set; }
    }
}
