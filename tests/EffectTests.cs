/*
 * Tests Effect, WebCamRecorder and UserRect with xUnit, using a generated 640×480 picture as the
 * camera named by STUB_CAMERA. When an Effect job shows a modal form, it returns only once that
 * form closes. Surdur therefore starts a Windows Forms timer first, and its ticks act as the user:
 * they inspect the open forms, raise events through Olay and close dialogs. Captured images are
 * compared pixel by pixel with the camera picture in AyniBolge. Parallel runs are disabled because
 * the tests share static state such as Effect.captured, WebCamRecorder.imgView and the environment
 * variable.
 */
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
        // The stand-in camera's picture; STUB_CAMERA names it before Effect is first touched.
        static readonly Bitmap kamera = new Bitmap(640, 480);

        /// <summary>
        /// This runs once, before any test touches Effect or WebCamRecorder. Setting
        /// CheckForIllegalCrossThreadCalls makes a control used off its own thread throw even
        /// without a debugger attached.
        /// </summary>
        static EffectTests()
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            // Red is x mod 256 and green is y mod 256, while blue marks which 256-pixel block the
            // pixel lies in. For example, (300, 10) gives (44, 10, 40) and (44, 10) gives (44, 10,
            // 0), so a capture taken at the wrong offset fails.
            for (int x = 0; x < 640; x++)
                for (int y = 0; y < 480; y++)
                    kamera.SetPixel(x, y, Color.FromArgb(x % 256, y % 256, x / 256 * 40 + y / 256 * 120));
            string yol = Path.Combine(Path.GetTempPath(), "stub-camera.png");
            kamera.Save(yol, ImageFormat.Png);
            // FilterInfoCollection reads this variable when it is constructed, so it must be set
            // before any camera list is built.
            Environment.SetEnvironmentVariable("STUB_CAMERA", yol);
        }

        // Runs efekt while a timer hands the open forms to adim on each tick; a dialog still open
        // after 10 s, or after adim throws, is closed, so a broken job fails instead of hanging.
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
                        // At 200 ticks of 50 ms each, this gives the 10 s limit.
                        if (++tik > 200)
                            throw new TimeoutException("dialog still open");
                        adim(acik);
                    }
                    catch (Exception ex)
                    {
                        // Only the first error is kept, since ticks that run after a failure may
                        // throw errors of their own.
                        hata = hata ?? ex;
                        // Closing the modal forms ends their ShowDialog calls, so efekt returns
                        // and the error can be rethrown.
                        foreach (Form f in acik.Where(f => f.Modal))
                            f.Close();
                    }
                };
                zamanlayici.Start();
                // Ticks arrive only while a message loop runs, such as a modal dialog's. If efekt
                // shows nothing, adim is never called.
                efekt();
            }
            if (hata != null)
                throw hata;
        }

        // Raises a control's event as the user's input would, through its protected On... method.
        static void Olay(Control c, string ad, EventArgs e)
        {
            // The method is looked up on Control and invoked virtually, so any override in the
            // derived control also runs.
            typeof(Control).GetMethod("On" + ad, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        [Fact]
        public void Metin_ShowsTextOverBackdrop_ClickClosesBoth_NonStringShowsNothing()
        {
            string gorulen = null;
            Form arkaPlan = null;
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Metin, "Merhaba"), acik =>
            {
                // The backdrop is recognised as the visible, non-modal form with opacity 0.6.
                arkaPlan = acik.Single(f => !f.Modal && f.Visible && f.Opacity == 0.6);
                Label lbl = acik.Single(f => f.Modal).Controls.OfType<Label>().Single();
                gorulen = lbl.Text;
                Olay(lbl, "Click", EventArgs.Empty);
            });
            Assert.Equal("Merhaba", gorulen);
            Assert.True(arkaPlan.IsDisposed);
            Assert.Equal(0, Application.OpenForms.Count);

            // With a non-string argument, any tick means a form is being pumped, and adim fails
            // the test.
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Metin, 42), acik => { throw new InvalidOperationException("a dialog was shown"); });
            Assert.Equal(0, Application.OpenForms.Count);
        }

        [Fact]
        public void GirdiAl_ShowsCallersFormUnrestyledOverBackdrop_ClosingEndsBoth()
        {
            // The border style and size are checked afterwards, to show the effect left the
            // caller's form as it was.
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
            Assert.Equal(0, Application.OpenForms.Count);
        }

        // True when the box holds a whole camera frame.
        static bool KareVar(PictureBox pb)
        {
            // A width of 640 separates a full camera frame from an empty box or a cut-out region.
            return pb.Image != null && pb.Image.Width == 640;
        }

        static void AyniBolge(Image resim, Rectangle bolge)
        {
            Bitmap bmp = (Bitmap)resim;
            Assert.Equal(bolge.Size, bmp.Size);
            for (int x = 0; x < bolge.Width; x++)
                for (int y = 0; y < bolge.Height; y++)
                    Assert.Equal(kamera.GetPixel(bolge.X + x, bolge.Y + y).ToArgb(), bmp.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void Resim_DoubleClickCapturesRegionUnderRectangle_EscapeCapturesNothing()
        {
            bool durdu = false;
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Resim), acik =>
            {
                PictureBox pb = WebCamRecorder.imgView;
                // The first tick that sees a frame stops the device so the picture holds still.
                // Later ticks double-click to capture the region under the rectangle.
                if (!durdu && KareVar(pb))
                {
                    WebCamRecorder.device.Stop();
                    durdu = true;
                }
                else if (durdu && KareVar(pb))
                    Olay(pb, "DoubleClick", EventArgs.Empty);
            });
            AyniBolge(Effect.captured, new Rectangle(10, 10, 150, 170));
            Assert.True(UserRect.imageCaptured);

            // Pressing Escape on the modal form must end the job with nothing captured.
            Surdur(() => Effect.KarartmaEfekti(Effect.EfektTuru.Resim), acik => Olay(acik.Single(f => f.Modal), "KeyPress", new KeyPressEventArgs((char)Keys.Escape)));
            Assert.Null(Effect.captured);
            Assert.Equal(0, Application.OpenForms.Count);
        }

        [Fact]
        public void WebCamRecorder_CaptureFrameReturnsCameraPicture()
        {
            PictureBox pb = new PictureBox();
            pb.CreateControl();
            WebCamRecorder.imgView = pb;
            WebCamRecorder kayit = new WebCamRecorder();
            kayit.StartRecord();
            DateTime son = DateTime.Now.AddSeconds(10);
            // DoEvents pumps the messages that deliver frames to the box. Both waits share the
            // same 10 s deadline.
            while (!KareVar(pb) && DateTime.Now < son)
                Application.DoEvents();
            WebCamRecorder.device.Stop();
            while (!KareVar(pb) && DateTime.Now < son)
                Application.DoEvents();
            // After the device has stopped, CaptureFrame must return the whole camera picture
            // unchanged.
            AyniBolge(kayit.CaptureFrame(), new Rectangle(0, 0, 640, 480));
        }

        [Fact]
        public void NoCamera_DrawTextSaysSo()
        {
            string yol = Environment.GetEnvironmentVariable("STUB_CAMERA");
            // With the variable unset, the camera list is empty. The finally block restores it for
            // the other tests.
            Environment.SetEnvironmentVariable("STUB_CAMERA", null);
            try
            {
                new WebCamRecorder();
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_CAMERA", yol);
            }
            Assert.Equal("Sisteminiz de hiç bir\nvideo kayıt aygıtı\nbulunamadı", WebCamRecorder.drawText);
        }

        static void Surukle(PictureBox pb, int x1, int y1, int x2, int y2)
        {
            // Each drag is a single jump from press to release.
            Olay(pb, "MouseDown", new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
            Olay(pb, "MouseMove", new MouseEventArgs(MouseButtons.Left, 0, x2, y2, 0));
            Olay(pb, "MouseUp", new MouseEventArgs(MouseButtons.Left, 1, x2, y2, 0));
        }

        [Fact]
        public void UserRect_MovesResizesAndStaysInsideBox()
        {
            PictureBox pb = new PictureBox { Size = new Size(200, 100) };
            UserRect r = new UserRect(new Rectangle(10, 10, 50, 40));
            r.SetPictureBox(pb);
            // Pressing at (30, 30) hits no corner square, so the rectangle moves by (20, 10).
            Surukle(pb, 30, 30, 50, 40);
            Assert.Equal(new Rectangle(30, 20, 50, 40), r.rect);
            // The point (80, 60) is the bottom-right corner (30+50, 20+40), so this drag resizes
            // to 70×50.
            Surukle(pb, 80, 60, 100, 70);
            Assert.Equal(new Rectangle(30, 20, 70, 50), r.rect);
            // The corner is clamped to the box's right and bottom edges at (200, 100), giving
            // 170×80.
            Surukle(pb, 100, 70, 500, 500);
            Assert.Equal(new Rectangle(30, 20, 170, 80), r.rect);
            // Moving left by 50 would put X at −20, so it is held at 0 with the size kept.
            Surukle(pb, 100, 50, 50, 50);
            Assert.Equal(new Rectangle(0, 20, 170, 80), r.rect);
            r.allowDeformingDuringMovement = true;
            Surukle(pb, 100, 50, 50, 50);
            // Here the moved rectangle (−50, 20, 170, 80) is intersected with the box, so its
            // width is cut to 120.
            Assert.Equal(new Rectangle(0, 20, 120, 80), r.rect);
        }
    }
}
