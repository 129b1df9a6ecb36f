/*
 * Wraps a webcam. The constructor opens the first video input device into the static device, or
 * sets drawText to a message when there is none. StartRecord subscribes the frame handler and
 * starts the device, and every frame is copied into imgView, which must be assigned first.
 * StopRecord reverses this, and CaptureFrame returns the image currently shown and then stops. The
 * device, view and message are static, so all instances share them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AForge.Video.DirectShow;
using AForge.Video;
using System.IO;

namespace DXApplication1
{
    public class WebCamRecorder
    {
        public static VideoCaptureDevice device;
        public static string drawText = string.Empty;
        public static PictureBox imgView;
        FilterInfoCollection camList =  new FilterInfoCollection(FilterCategory.VideoInputDevice);
        public WebCamRecorder()
        {
            // With no camera, device is not assigned here, so StartRecord throws unless an earlier
            // instance set it.
            if (camList.Count > 0)
            {
                drawText = string.Empty;
                if (camList.Count == 1)
                {
                    device = new VideoCaptureDevice(camList[0].MonikerString); // varsayilan kamera  video giris cihazindan okunuyor  
                }
                else
                {
                    device = new VideoCaptureDevice(camList[0].MonikerString);
                }
            }
            else
            {
                drawText = "Sisteminiz de hiç bir\nvideo kayıt aygıtı\nbulunamadı";
            }
        }

        void device_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
        	try
        	{
                // The camera disposes its frame after this returns, so a copy is shown on imgView's
                // own thread. A failed frame is silently dropped.
                MemoryStream kare = new MemoryStream();
                eventArgs.Frame.Save(kare, System.Drawing.Imaging.ImageFormat.Bmp);
                imgView.BeginInvoke(new Action(() => imgView.Image = Image.FromStream(kare)));
        	}
        	catch (Exception)
        	{
        		
        	}
        }

        public void StartRecord()
        {
            // Each call adds the handler again, so it pairs with one StopRecord.
            device.NewFrame += new NewFrameEventHandler(device_NewFrame);
            device.Start();
        }  

        public void StopRecord()
        {
            device.Stop();
            device.NewFrame -= device_NewFrame;
        }  

        public Image CaptureFrame()
        {
            Image img = imgView.Image;
            StopRecord();
            return img;
        }
    }
}
