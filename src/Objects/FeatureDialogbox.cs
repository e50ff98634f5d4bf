/*
 * Plays a short feature notice as a three-stage animation driven by Update. Stage 0 fades a light
 * overlay in over 200 ms; stage 1 reveals the dialog panel, fires a particle burst and holds for
 * 250 ms; stage 2 fades the light out over 200 ms and returns to idle (-1). Draw takes the panel
 * for the current type from a sprite sheet and, for Win and End, overlays PunkteGewinn or
 * FreeSpins as centered bitmap digits. The enabled flag gates both Update and Draw; Show sets it,
 * and Hide or a finished fade-out clears it.
 */
using System;
using VALLALIN.Core.Animation;
using VALLALIN.Core.Interfaces;
using VALLALIN.Core.Particles;
using VALLALIN.Core.SpriteBatchExt;
using VALLALIN.Core.Widgets;
using VALLALIN.GameScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace VALLALIN.Objects
{
    public class FeatureDialogbox : Widget
    {
        Texture2D textureDlg;
        Texture2D textureFont;

        FeatureDlgType dialogType;

        bool enabled;
        /// <summary>
        /// -1 means idle; 0, 1 and 2 are the animation stages that Update steps through.
        /// </summary>
        int state = -1;
        /// <summary>
        /// Opacity multiplier from 0 to 1, applied to the light overlay only.
        /// </summary>
        float fade;
        /// <summary>
        /// Whether the panel is drawn; false during stage 0, so only the light shows at first.
        /// </summary>
        bool isVisible;

        TimeBasedAnimation timer = new TimeBasedAnimation();

        Vector2 position = new Vector2(121, 100);

        DialogParticleEffects particles;


        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }


        public int PunkteGewinn;
        public int FreeSpins;


        public FeatureDialogbox(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            ManualLoading = true;

            particles = new DialogParticleEffects(manager, this);
            // The emitter is placed once at the initial position; the Position setter does not
            // move it.
            particles.EmitterPosition = position;
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
				textureDlg = content.Load<Texture2D>(Core.Localization.MultiLanguageSupport.FormatLocalizedTexture("Content", "Textures/Feature/dialogbox"));
				textureFont = content.Load<Texture2D>("Textures/Feature/character");

                particles.LoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            textureFont = null;
            textureDlg = null;
            particles.UnLoadContent();
        }


        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                particles.Update(gameTime);

                switch (state)
                {
                    case 0:
                        // UpdateTimer returns false once the current stage's timer has run out,
                        // which moves the animation to the next stage.
                        if (!UpdateTimer(gameTime))
                        {
                            fade = 1;
                            state = 1;
                            // The light is held at full opacity while the panel appears underneath
                            // it.
                            timer.Start(TimeSpan.FromMilliseconds(250), 1);

                            particles.Start(TimeSpan.FromMilliseconds(600));

                            DoTransform();
                        }
                        else
                            fade = timer.Position;
                        break;

                    case 1:
                        if (!UpdateTimer(gameTime))
                        {
                            state = 2;
                            timer.Start(TimeSpan.FromMilliseconds(200), 1);
                        }
                        break;

                    case 2:
                        if (!UpdateTimer(gameTime))
                        {
                            fade = 0;
                            state = -1;
                            DoFinished();
                        }
                        else
                            fade = 1 - timer.Position;
                        break;
                }
            }

            base.Update(gameTime);
        }


        public override void Draw(SpriteBatch spriteBatch)
        {

            if (enabled)
            {
                spriteBatch.Begin();
                try
                {
                    if (isVisible)
                    {
                        // The panel for the current type comes from sheet row type+1, because row
                        // 0 holds the light element.
                        spriteBatch.Draw(textureDlg, Position, ElementRect(dialogType), FadeColor);

                        switch (dialogType)
                        {
                            case FeatureDlgType.Win:
                                // Digits are centered 2 px left of the panel's middle and 19 px
                                // below its top.
                                RenderCharacter(spriteBatch, Position + new Vector2(textureDlg.Width / 2 - 2, 19), 1, PunkteGewinn.ToString());
                                break;

                            case FeatureDlgType.End:
                                RenderCharacter(spriteBatch, Position + new Vector2(textureDlg.Width / 2 - 2, 19), 1, FreeSpins.ToString());
                                break;
                        }

                        particles.Draw(spriteBatch);
                    }

                    // The light overlay is drawn whenever a stage timer is running, on top of the
                    // panel, with FadeColor scaled by fade.
                    if (timer.Enabled)
                        spriteBatch.Draw(textureDlg, Position, ElementRect(FeatureDlgElement.Light), FadeColor * fade);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }


        public void Show(FeatureDlgType t)
        {
            // Ignored while enabled, so calling Show during a running animation does not restart
            // it.
            if (!enabled)
            {
                dialogType = t;

                isVisible = false;
                fade = 0;
                state = 0;

                timer.Start(TimeSpan.FromMilliseconds(200), 1);

                enabled = true;
                Visible = true;
            }
        }

        public void Hide(bool immidiate)
        {
            if (enabled)
            {
                // An immediate hide stops drawing at once; otherwise a 200 ms fade-out runs and
                // DoAfterOutTransition clears enabled.
                if (immidiate)
                {
                    enabled = false;
                    Visible = false;
                }
                else
                    FadeOutTransition(TimeSpan.FromMilliseconds(200));
            }
        }

        protected override void DoAfterOutTransition()
        {
            enabled = false;

            base.DoAfterOutTransition();
        }


        protected void DoFinished()
        {
        }

        protected void DoTransform()
        {
            isVisible = true;
        }


        protected bool UpdateTimer(GameTime gameTime)
        {
            timer.Update(gameTime);

            return timer.Enabled;
        }


        protected Rectangle ElementRect(FeatureDlgElement element)
        {
            // The sheet is laid out in 552x214 rows; for example, element value 0 maps to y=0, and
            // FeatureDlgType value 1 maps to y=(1+1)*214=428.
            return new Rectangle(0, (int)element * 214, 552, 214);
        }

        protected Rectangle ElementRect(FeatureDlgType element)
        {
            return new Rectangle(0, ((int)element + 1) * 214, 552, 214);
        }

        protected Rectangle CharacterRect(int no)
        {
            // Digit n sits at x=n*47 in a strip of 47x85 cells; for example, '3' maps to x=141.
            return new Rectangle(no * 47, 0, 47, 85);
        }


        /// <summary>
        /// Each character advances 47+spacing pixels, a '1' is 5 px narrower, and a non-'1'
        /// followed by a '1' is 3 px narrower. With spacing 1, "21" gives 45+43=88, and "10" gives
        /// 43+48=91.
        /// </summary>
        protected int CharacterLength(string s, int spacing)
        {
            int len = 0;

            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];

                len += 47 + spacing;

                if (ch == '1') len -= 5;

                if (i + 1 < s.Length && s[i + 1] == '1' && ch != '1')
                    len -= 3;
            }

            return len;
        }

        /// <summary>
        /// Uses the same advances as CharacterLength, so the string is centered on p.X. Every
        /// character must be a digit, since Convert.ToInt32 throws on anything else.
        /// </summary>
        protected void RenderCharacter(SpriteBatch batch, Vector2 p, int spacing, string s)
        {
            int w = CharacterLength(s, spacing);

            Vector2 pp = new Vector2(p.X - w / 2, p.Y);

            for( int i = 0; i < s.Length; i++ )
            {
                char ch = s[i];

                batch.Draw(textureFont, pp, CharacterRect(Convert.ToInt32(ch.ToString())), FadeColor);

                pp.X += 47 + spacing;

                if (ch == '1')
                    pp.X -= 5;
                else if (i + 1 < s.Length && s[i + 1] == '1' && ch != '1')
                    pp.X -= 3;
            }
        }
    }
}
