using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DXApplication1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DXApplication1.Tests
{
    public class EffectTests
    {
        /// <summary>
        /// The stand-in camera's picture; STUB_CAMERA names it before Effect is first touched.
        /// </summary>
        static readonly Bitmap kamera = new Bitmap(640, 480);

        static EffectTests()
        {
            for (int x = 0; x < 640; x++)
                for (int y = 0; y < 480; y++)
                    kamera.SetPixel(x, y, Color.FromArgb(x % 256, y % 256, x / 256 * 40 + y / 256 * 120));
            string yol = Path.Combine(Path.GetTempPath(), "stub-camera.png");
            kamera.Save(yol, ImageFormat.Png);
            Environment.SetEnvironmentVariable("STUB_CAMERA", yol);
        }

        /// <summary>
        /// Runs efekt while a timer hands the open forms to adim on each tick; a dialog still open
        /// after 10 s, or after adim throws, is closed, so a broken job fails instead of hanging.
        /// </summary>
        static void Surdur(Action efekt, Action<Form[]> adim)
        {
            int tik = 0;
            Exception hata = null;
            using (Timer zamanlayici = new Timer { Interval = 50 })
            {
                zamanlayici.Tick += (s, e) =>
                {
                    Form[] acik = Application.OpenForms.Cast<Form>().ToArray();
                    try
                    {
                        if (++tik > 200)
                            throw new TimeoutException("dialog still open");
                        adim(acik);
                    }
                    catch (Exception ex)
                    {
                        hata = hata ?? ex;
                        foreach (Form f in acik.Where(f => f.Modal))
                            f.Close();
                    }
                };
                zamanlayici.Start();
                efekt();
            }
            if (hata != null)
                throw hata;
        }

        /// <summary>
        /// Raises a control's event as the user's input would, through its protected On... method.
        /// </summary>
        static void Olay(Control c, string ad, EventArgs e)
        {
            typeof(Control).GetMethod("On" + ad, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        [Fact]
        public void Metin_ShowsTextOverBackdrop_ClickClosesBoth_NonStringShowsNothing()
        {
            string gorulen = null;
            Form arkaPlan = null;
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Metin, "Merhaba"), acik =>
            {
                arkaPlan = acik.Single(f => !f.Modal && f.Visible && f.Opacity == 0.6);
                Label lbl = acik.Single(f => f.Modal).Controls.OfType<Label>().Single();
                gorulen = lbl.Text;
                Olay(lbl, "Click", EventArgs.Empty);
            });
            Assert.Equal("Merhaba", gorulen);
            Assert.True(arkaPlan.IsDisposed);
            Assert.Empty(Application.OpenForms.Cast<Form>());

            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Metin, 42), acik =>
            {
                throw new InvalidOperationException("a dialog was shown");
            });
            Assert.Empty(Application.OpenForms.Cast<Form>());
        }

        [Fact]
        public void GirdiAl_ShowsCallersFormUnrestyledOverBackdrop_ClosingEndsBoth()
        {
            Form girdi = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, Size = new Size(300, 120) };
            bool gosterildi = false, arkaPlan = false;
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.GirdiAl, null, girdi), acik =>
            {
                gosterildi = girdi.Visible && girdi.Modal;
                arkaPlan = acik.Any(f => f != girdi && f.Visible && f.Opacity == 0.6);
                girdi.Close();
            });
            Assert.True(gosterildi);
            Assert.True(arkaPlan);
            Assert.Equal(FormBorderStyle.FixedDialog, girdi.FormBorderStyle);
            Assert.Equal(new Size(300, 120), girdi.Size);
            Assert.Empty(Application.OpenForms.Cast<Form>());
        }
    }
}
