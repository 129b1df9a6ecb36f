/*
 * Shows a dimmed full-screen black backdrop with a loading label, then opens a modal window on top
 * of it that holds either text or a live webcam view, and removes the backdrop once that window
 * closes. In webcam mode, the shared recorder paints frames into the picture box through
 * WebCamRecorder.imgView. A double-click copies the UserRect region into the static captured image
 * and sets UserRect.imageCaptured, while Escape clears captured; both stop recording and close the
 * window. A caller's form is used as given and left undisposed, and GirdiAl adds no content.
 */
using System;
using System.Windows.Forms;

namespace DXApplication1
{
    public class Effect
    {
        public enum EfektTuru
        {
            Metin,Resim,GirdiAl
        }

        /// <summary>
        /// Blocks until the modal window closes, so callers read captured only after it returns.
        /// </summary>
        public static void KarartmaEfekti(EfektTuru tur,object nesne=null,Form f=null)
        {
            Form formBack = new Form();
            // This Graphics is used only to measure the label text before anything is shown, and
            // is disposed right after.
            var grph = formBack.CreateGraphics();
            formBack.BackColor = System.Drawing.Color.Black;
            formBack.WindowState = FormWindowState.Maximized;
            formBack.FormBorderStyle = FormBorderStyle.None;
            formBack.Opacity = 0.6;
            formBack.ShowInTaskbar = false;
            string s = "Yükleniyor...Bekleyin.";
            //fontsize    	=Ekran Genişliği*Ekran Y*24 
            float fntsize = Screen.PrimaryScreen.Bounds.Width * Screen.PrimaryScreen.Bounds.Height * 24/1049088f;

            // The size is in pixels and grows with screen area: 1920x1080 gives about 47.4 px, and
            // 1280x1024 about 30 px.
            var fnt = new System.Drawing.Font("Segoe UI",fntsize,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Pixel);
            var ms = grph.MeasureString(s, fnt);
            grph.Dispose();
            // Places the label so its bottom-right corner meets the screen's, which the maximized
            // backdrop covers.
            System.Drawing.Point pnt = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Width - ms.ToSize().Width,Screen.PrimaryScreen.Bounds.Height-ms.ToSize().Height);
            Label yukleniyor = new Label();
            yukleniyor.ForeColor = System.Drawing.Color.Tomato;
            yukleniyor.Text = s;
            yukleniyor.Font = fnt;
            yukleniyor.Size = ms.ToSize();
            yukleniyor.Location = pnt;
            formBack.Controls.Add(yukleniyor);
            yukleniyor.Visible = true; //yükleniyor Label'ı

            formBack.Show();

            //Belirttiğiniz Yaz,resim vs. için bir form oluşturun
            Form frm = f == null ? new Form() : f;
            // Only a fresh form is styled, at two thirds of the primary screen with integer
            // division first, so 1366x768 gives 910x512.
            if(f==null)
            {
                frm.Cursor = Cursors.Hand;
                frm.ShowInTaskbar = false;
                frm.FormBorderStyle = FormBorderStyle.None;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.Size = new System.Drawing.Size(Screen.PrimaryScreen.Bounds.Width/3*2,Screen.PrimaryScreen.Bounds.Height/3*2);
            }

            // Cleared when the text cast or the camera start throws; the modal window is then
            // skipped, but the backdrop is still closed.
            bool devam = true;

            switch(tur)
            {
                case EfektTuru.Metin:
                    Label lbl = new Label();
                    // A null nesne passes the cast and leaves the label empty; any other
                    // non-string value clears devam.
                    try{ lbl.Text = (string)nesne;}catch(Exception)
                    {
                        devam = false;
                    }
                    lbl.Dock = DockStyle.Fill;
                    lbl.Click += (sender,e) => frm.Close();
                    frm.Controls.Add(lbl);
                    break;

                case EfektTuru.Resim:
                    PictureBox pb = new PictureBox();
                    // Must be set before StartRecord, because the frame handler paints into this
                    // picture box.
                    WebCamRecorder.imgView = pb;
                    try{ recorder.StartRecord(); }catch(Exception)
                    {
                        devam = false;
                    }
                    pb.SizeMode = PictureBoxSizeMode.StretchImage;
                    // Double-clicking copies the 150x170 region starting at (10,10) out of the
                    // current frame.
                    var rectangle = new UserRect(new System.Drawing.Rectangle(10,10,150,170));
                    rectangle.SetPictureBox(pb);
                    rectangle.allowDeformingDuringMovement = false;
                    pb.Cursor = Cursors.Hand;
                    pb.Dock = DockStyle.Fill;
                    // Webcam mode overrides the size, even on a caller's form.
                    frm.Size = new System.Drawing.Size(640,480);

                    frm.KeyPress += new KeyPressEventHandler(form_KeyPress);

                    pb.DoubleClick += (sender,e) => {
                        // The image is replaced on every double-click; if no frame has arrived
                        // yet, it stays blank and imageCaptured is not set.
                        captured = new System.Drawing.Bitmap(rectangle.rect.Width, rectangle.rect.Height);
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(captured))
                        {
                            if(pb.Image!=null && g!=null)
                            {
                                g.DrawImage(pb.Image, 
                                    new System.Drawing.Rectangle(0, 0, rectangle.rect.Width, rectangle.rect.Height),
                                    rectangle.rect
                                    , System.Drawing.GraphicsUnit.Pixel);
                                UserRect.imageCaptured = true;
                            }

                        }
                        recorder.StopRecord();
                        frm.Close();
                    };
                    frm.Controls.Add(pb);
                    break;
                case EfektTuru.GirdiAl:
                    break;

            }

            if(devam)
            {
                // Hidden just before the modal window opens on top of the backdrop.
                yukleniyor.Visible = false;
                frm.ShowDialog();
            }
            // A caller's form is not disposed, so the caller can keep using it.
            if(f==null)
            {
                frm.Dispose();
            }

            formBack.Close();
            formBack.Dispose();
        }
        /// <summary>
        /// Holds the last capture for the caller, and is null after Escape.
        /// </summary>
        public static System.Drawing.Image captured = null;
        /// <summary>
        /// A single recorder is shared by every call and built when Effect is first used.
        /// </summary>
        private static WebCamRecorder recorder = new WebCamRecorder();

        private static void form_KeyPress(object sender,KeyPressEventArgs e)
        {   
            // Escape stops the camera and discards any earlier capture.
            if(e.KeyChar == (char)Keys.Escape)//ESC
            {
                recorder.StopRecord();
                captured = null;
                ((Form)sender).Close();
            }
        }
    }
}
