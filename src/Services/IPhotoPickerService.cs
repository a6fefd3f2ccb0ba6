using System.IO;
using System.Threading.Tasks;

namespace Belvotix.Mobile.Services
{
    /// <summary>
    /// The phone's photo gallery; null when the user picks nothing.
    /// </summary>
    public interface IPhotoPickerService
    {
        Task<Stream> GetImageStreamAsync();
    }
}
