/*
 * A single-method abstraction that saves a file given its name.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces
{
    public interface ISaveToGallery
    {
        void Save(string fileName);
    }
}
