using Android.Content;
using Android.OS;
using Android.Provider;
using SYSALIX.Garsarel.ATeG.Mobile.Database.Interfaces;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Droid.Banco
{
    public class SaveToGallery : ISaveToGallery
    {
        /// <summary>
        /// Salva uma imagem na galeria do dispositivo
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            // API 29 (Q) is the level where MediaStore RelativePath and IsPending exist; on older
            // versions nothing happens.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                var values = new ContentValues();
                values.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                values.Put(MediaStore.MediaColumns.MimeType, "image/png");
                // The ATEG folder under Pictures, e.g. "Pictures/ATEG".
                values.Put(MediaStore.IMediaColumns.RelativePath, Android.OS.Environment.DirectoryPictures + "/ATEG");
                // IsPending 1 hides the entry from other apps until it is later set back to 0.
                values.Put(MediaStore.IMediaColumns.IsPending, 1);
            }
        }
    }
}
