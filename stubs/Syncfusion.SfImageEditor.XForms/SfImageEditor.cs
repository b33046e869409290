// Stand-in for Syncfusion.SfImageEditor.XForms: an image editor with no editing tools. It keeps the
// image it was given; Save() writes that image to a new file in the app's data folder
// (<data folder>/ImageEditor/) and raises ImageSaved with its path. The host selects toolbar items
// through RaiseToolbarItemSelected.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class ToolbarItem
    {
        public string Text { get; set; }
        public ImageSource Icon { get; set; }
    }

    public class FooterToolbarItem : ToolbarItem { }

    public class ToolbarItemSelectedEventArgs : EventArgs
    {
        public ToolbarItem ToolbarItem { get; set; }
        public bool MoveSubItemsToFooterToolbar { get; set; } = true;
    }

    public class ImageSavedEventArgs : EventArgs
    {
        public string Location { get; set; }
    }

    public class ToolbarSettings
    {
        public double HeaderToolbarHeight { get; set; } = 50;
        public ObservableCollection<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();
        public event EventHandler<ToolbarItemSelectedEventArgs> ToolbarItemSelected;

        internal void Raise(object sender, ToolbarItemSelectedEventArgs args) => ToolbarItemSelected?.Invoke(sender, args);
    }

    public class SfImageEditor : View
    {
        private ImageSource _source;

        public ImageSource Source
        {
            get => _source;
            set { _source = value; OnPropertyChanged(); }
        }

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        public event EventHandler<ImageSavedEventArgs> ImageSaved;

        /// <summary>Shows or hides built-in toolbar items: this stand-in draws none, so nothing changes.</summary>
        public void SetToolbarItemVisibility(string names, bool visible) { }

        /// <summary>Drops the edits: this stand-in makes none, so the image stays as it was given.</summary>
        public void Reset() { }

        public void Save()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ImageEditor");
            Directory.CreateDirectory(folder);
            string path;

            if (_source is FileImageSource file)
            {
                path = NewPath(folder, Path.GetExtension(file.File));
                File.Copy(file.File, path);
            }
            else if (_source is StreamImageSource stream)
            {
                path = NewPath(folder, ".jpg");
                using (var input = Task.Run(() => stream.Stream(CancellationToken.None)).Result)
                using (var output = File.Create(path))
                    input.CopyTo(output);
            }
            else
            {
                throw new InvalidOperationException("The image editor has no image to save.");
            }

            ImageSaved?.Invoke(this, new ImageSavedEventArgs { Location = path });
        }

        /// <summary>Host entry point: the user taps the toolbar item with this text.</summary>
        public void RaiseToolbarItemSelected(string text)
        {
            var item = ToolbarSettings.ToolbarItems.FirstOrDefault(i => i.Text == text) ?? new ToolbarItem { Text = text };
            ToolbarSettings.Raise(this, new ToolbarItemSelectedEventArgs { ToolbarItem = item });
        }

        private static string NewPath(string folder, string extension) =>
            Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 8)
                                 + (string.IsNullOrEmpty(extension) ? ".jpg" : extension));
    }
}
