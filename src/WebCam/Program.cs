/*
 * Runs one of three Effect.KarartmaEfekti jobs, chosen by the first command-line argument, and
 * prints the outcome to the console. Metin passes the second argument as the text to show. Resim
 * saves Effect.captured as a PNG at the path given second; if nothing was captured, it prints
 * WebCamRecorder.drawText when that is non-empty. GirdiAl builds a small form with a text box and
 * an OK button, hands it to the effect, and then prints what was typed.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DXApplication1;

namespace WebCam
{
    /// <summary>
    /// The library's example: WebCam.exe Metin "yazı" | Resim dosya.png | GirdiAl
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The Windows Forms dialogs shown here need a single-threaded apartment on the calling
        /// thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // A first argument matching none of the cases does nothing.
            switch(args[0])
            {
                case "Metin":
                    Effect.KarartmaEfekti(Effect.EfektTuru.Metin, args[1]);
                    Console.WriteLine("Metin kapatıldı.");
                    break;

                case "Resim":
                    Effect.KarartmaEfekti(Effect.EfektTuru.Resim);
                    if(Effect.captured != null)
                    {
                        Effect.captured.Save(args[1], ImageFormat.Png);
                        Console.WriteLine("Yakalandı: " + Effect.captured.Width + "x" + Effect.captured.Height + " -> " + args[1]);
                    }
                    else
                        Console.WriteLine(WebCamRecorder.drawText != string.Empty ? WebCamRecorder.drawText : "Hiçbir şey yakalanmadı.");
                    break;

                case "GirdiAl":
                    Form girdi = new Form();
                    girdi.Text = "Girdi";
                    girdi.ClientSize = new System.Drawing.Size(240, 70);
                    TextBox txt = new TextBox();
                    txt.SetBounds(10, 10, 220, 20);
                    Button ok = new Button();
                    ok.Text = "OK";
                    // On a form shown modally, clicking a button with a DialogResult closes the
                    // form, and AcceptButton makes Enter press OK.
                    ok.DialogResult = DialogResult.OK;
                    ok.SetBounds(155, 38, 75, 25);
                    girdi.Controls.Add(txt);
                    girdi.Controls.Add(ok);
                    girdi.AcceptButton = ok;
                    Effect.KarartmaEfekti(Effect.EfektTuru.GirdiAl, null, girdi);
                    // This runs after KarartmaEfekti returns, so it prints whatever the box held
                    // when the form closed.
                    Console.WriteLine("Girilen: " + txt.Text);
                    break;
            }
        }
    }
}
