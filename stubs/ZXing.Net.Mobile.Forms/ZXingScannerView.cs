// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView and ZXing.Mobile's MobileBarcodeScanningOptions.
// The camera "sees" the image file named by the ATEG_CAMERA setting. While IsScanning and IsAnalyzing
// are both on, the view decodes that image with SkiaSharp and reads it with the real ZXing.Net reader
// (the page's PossibleFormats and TryHarder), about every 300 ms. On success it raises OnScanResult
// once, from a background thread as the real scanner does, and stops; until then it keeps looking, so
// another image can be set meanwhile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        public bool TryHarder { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: (b, o, n) => ((ZXingScannerView)b).ScanningChanged((bool)n));
        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true,
                propertyChanged: (b, o, n) => ((ZXingScannerView)b)._analyzing = (bool)n);

        private readonly object _gate = new object();
        private volatile bool _scanning;
        private volatile bool _analyzing = true;
        private bool _looping;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public event Action<Result> OnScanResult;

        private void ScanningChanged(bool scanning)
        {
            _scanning = scanning;
            if (!scanning) return;
            lock (_gate)
            {
                if (_looping) return;
                _looping = true;
            }
            Task.Run(ScanLoop);
        }

        private async Task ScanLoop()
        {
            string lastKey = null;
            var found = false;
            try
            {
                while (_scanning)
                {
                    if (_analyzing)
                    {
                        var path = Environment.GetEnvironmentVariable("ATEG_CAMERA");
                        // The same unchanged file that did not decode is not decoded again.
                        var key = string.IsNullOrEmpty(path) || !File.Exists(path)
                            ? null
                            : path + "|" + File.GetLastWriteTimeUtc(path).Ticks;
                        if (key != null && key != lastKey)
                        {
                            var result = Decode(path, Options ?? new MobileBarcodeScanningOptions());
                            if (result == null)
                                lastKey = key;
                            else if (_scanning && _analyzing)
                            {
                                found = true;
                                OnScanResult?.Invoke(result);
                                return;
                            }
                        }
                    }
                    await Task.Delay(300).ConfigureAwait(false);
                }
            }
            finally
            {
                lock (_gate) _looping = false;
                // Scanning may have been switched off and on again while this loop was ending.
                if (!found && _scanning)
                    ScanningChanged(true);
            }
        }

        private static Result Decode(string path, MobileBarcodeScanningOptions options)
        {
            try
            {
                using (var codec = SKCodec.Create(path))
                {
                    if (codec == null) return null;
                    var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
                    using (var bitmap = SKBitmap.Decode(codec, info))
                    {
                        if (bitmap == null) return null;
                        var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                        var reader = new BarcodeReaderGeneric
                        {
                            AutoRotate = options.AutoRotate,
                            Options = new DecodingOptions
                            {
                                TryHarder = options.TryHarder,
                                PossibleFormats = options.PossibleFormats != null && options.PossibleFormats.Count > 0
                                    ? options.PossibleFormats
                                    : null
                            }
                        };
                        return reader.Decode(source);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
