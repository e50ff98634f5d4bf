using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Core.SpriteBatchExt
{
    /// <summary>
    /// Static scaling from a fixed virtual resolution to the device screen. Init records the sizes.
    /// ResetViewPort then fits the largest viewport with the virtual aspect ratio, centres it
    /// between bars and builds the scale matrix that Begin applies.
    /// </summary>
    internal class SpriteBatchExtension
    {

        private static int virtualWidth = 800; //Width of virtual screen
        private static int virtualHeight = 480; //Height of virtual screen
        private static int deviceWidth = 800; //Width of device screen
        private static int deviceHeight = 480; // Height of device screen
        private static Matrix matrix; //Stores the Scale Matrix values
        private static GraphicsDevice _device; //Instance of a Graphics Device
        private static Viewport vpDevice = new Viewport(); //Hold Original Device Viewport
        private static Rectangle deviceBounds = new Rectangle(); //Bounds of device
        private static bool enabled = true; //Determines if the transformation can be used;
        private static bool _dirtyMatrix = false;

        //Properties

        //Readonly gets return the value of the matrix
        public static Matrix ScaleMatrix
        {
            get { return matrix; }
        }

        //Returns the rectangle of the screen
        public static Rectangle ScreenRect
        {
            get { return new Rectangle(0, 0, virtualWidth, virtualHeight); }
        }

        //Set or return the status of transform
        public static bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        //Returns virtual with
        public static int VirtualWidth
        {
            get { return virtualWidth; }
        }

        //Returns virtual height
        public static int VirtualHeight
        {
            get { return virtualHeight; }
        }

        //Returns device bounds
        public static Rectangle DeviceBounds
        {
            get { return deviceBounds; }
        }



        //This function determans the virtual and device resolution and calculates the Scale Matrix
        public static void Init(GraphicsDevice device, int screenWidth, int screenHeight)
        {
            //Set the width and height of the virtual screen
            _device = device;
            virtualWidth = screenWidth;
            virtualHeight = screenHeight;

            //Get the width and height of the device screen
            deviceWidth = device.Viewport.Width;
            // Read from the device viewport as it is at call time, so Init must run before
            // ResetViewPort replaces that viewport.
            deviceHeight = device.Viewport.Height;

            //Update the Scale Matrix to match new sizes
            UpdateMatrix();

            //Set device viewport with device width and height size (Fullscreen)
            vpDevice = new Viewport(0, 0, deviceWidth, deviceHeight);

            // The UpdateMatrix call above does nothing unless _dirtyMatrix was already set; these
            // flags make the next ResetViewPort rebuild both the viewport and the matrix.
            _dirtyViewport = true;
            _dirtyMatrix = true;
        }

        //Resets the viewport to the inner viewport scaled matrix
        public static void ResetViewPort()
        {
            //If we have a dirty viewport currenly
            if (_dirtyViewport)
            {

                //Get Aspect ratio
                float targetAspectRation = AspectRatio;

                //figure out the largest area with same ratio
                int width = deviceWidth;
                // Adding .5f before the cast rounds to nearest. With a 1280x720 device and an
                // 800x480 virtual screen (ratio 1.667), height comes out as 768, which exceeds
                // 720, so the box becomes 1200x720.
                int height = (int)(width / targetAspectRation + .5f);
                bool changed = false;

                //If the height is greater than the device height, set to device height and recalc height
                if (height > deviceHeight)
                {
                    height = deviceHeight;

                    //PillarBox

                    width = (int)(height * targetAspectRation + .5f); //Recalc width
                    changed = true; //Set flag to Recalc matrix
                }
                else if (VirtualHeight != height || virtualWidth != width)
                    changed = true;


                // Integer halves centre the box. For 1200x720 on 1280x720 this gives X 40 and Y 0,
                // leaving a 40-pixel bar on each side.
                vpScreen.X = deviceWidth / 2 - width / 2; //Set x to center
                vpScreen.Y = deviceHeight / 2 - height / 2; //Y to center
                vpScreen.Width = width; //Set with
                vpScreen.Height = height; //Set Height
                vpScreen.MinDepth = 0; //zero is in front
                vpScreen.MaxDepth = 1.0f; //one is behind


                //Get the new device bounds
                deviceBounds = new Rectangle(0, 0, vpScreen.Width, vpScreen.Height);
                _dirtyViewport = false; //Clean

                // Must be assigned before UpdateMatrix, which scales from the device's current
                // viewport. For 1200x720 against 800x480, the scale is 1.5 on both axes.
                _device.Viewport = vpScreen; //Set device to new scale viewport

                // No scaling is needed only when the fitted box exactly equals the virtual size.
                if (changed)
                {
                    UpdateMatrix(); //Update scale matrix
                    deviceBounds = new Rectangle(0, 0, vpScreen.Width, vpScreen.Height);
                }
                else
                    matrix = Matrix.Identity;

            }

            // Applied on every call, dirty or not, so it restores the scaled viewport after
            // FullViewport.
            _device.Viewport = vpScreen;
        }

        //Sets viewport to the full device resolution
        public static void FullViewport()
        {
            // The full device size captured in Init, without bars.
            _device.Viewport = vpDevice; //Sets back to default
        }

        //Begin Overrides
        public static void Begin(SpriteBatch batch)
        {
            //If the transform is not enabled
            if (!Enabled)
            {
                batch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
            }
            else
                //Use the Scale matrix with the transform
                batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, matrix);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState)
        {
            if (!Enabled)
            {
                batch.Begin(sortMode, blendState, null, null, null, null);
            }
            else
                batch.Begin(sortMode, blendState, null, null, null, null, matrix);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState
            samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            if (!enabled)
            {
                batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null);
            }
            else
                batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, matrix);
        }

        public static void Begin(SpriteBatch batch, SpriteSortMode sortMode, BlendState blendState, SamplerState
            samplerState,
            DepthStencilState
                depthStencilState, RasterizerState rasterizerState, Effect effect)
        {
            if (!Enabled)
            {
                batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect);
            }
            else
                batch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect,
                    matrix);
        }



        //Returns the Unscaled matrix of a value
        public static Vector2 Transform(Vector2 v)
        {
            // Reads the device viewport at call time, so the result depends on which viewport,
            // scaled or full, is active. The offset is in device pixels, so it is taken off
            // before the scale is undone.
            Vector2 v2 = v;
            v2.X = v2.X - _device.Viewport.X;
            v2.Y = v2.Y - _device.Viewport.Y;
            return Vector2.Transform(v2, Matrix.Invert(ScaleMatrix));
        }

        //ratio of the width/(whatever our virtual screen was supposed to be)
        public static float RatioX
        {
            // Relative to the whole device, not the letterboxed box, e.g. 800 / 1280 = 0.625.
            get { return virtualWidth / (float)deviceWidth; }
        }

        public static float RatioY
        {
            get { return virtualHeight / (float)deviceHeight; }
        }

        //return aspct ratio or width/height
        public static float AspectRatio
        {
            // Float division: a zero virtual height yields infinity instead of throwing.
            get { return virtualWidth / (float)virtualHeight; }
        }

        //Updates device matrit for to whatever the new resolution is
        protected static void UpdateMatrix()
        {

            // Runs once per dirty flag; after that the matrix stays until Init sets the flag
            // again.
            if (_dirtyMatrix)
            {
                var viewport = _device.Viewport;
                matrix = Matrix.CreateScale(viewport.Width / (float)virtualWidth,
                    _device.Viewport.Height / (float)virtualHeight, 1.0f); //Scale Matrix to fit

                _dirtyMatrix = false;
            }

        }

        //Private Fields
        private static Viewport vpScreen = new Viewport();
        private static bool _dirtyViewport = false;



    }
}
