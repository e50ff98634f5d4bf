/*
 * Produces transform matrices that change over time. MatrixAnimation runs a TimeBasedAnimation and
 * asks subclasses for the start pose, the pose at each progress value and the exact end pose.
 * ReelWinAnimation shrinks and lowers a 2D view or restores it. FeatureReelTranslateAnimation
 * pushes a Y-flipped, scaled 3D reel back in depth or brings it forward.
 * FeatureReelRotationAnimation turns that reel about Y in two halves and signals between them.
 * Callers read Matrix after each Update.
 */
namespace VALLALIN.Objects
{
  using VALLALIN.Core.Widgets;
  using Microsoft.Xna.Framework;
  using VALLALIN.Core.Animation;
  using Microsoft.Xna.Framework.Graphics;

  public class MatrixAnimation : IMatrixObject
  {
    public bool Is3D { get { return is3D; } }
    public bool Enabled { get { return enabled; } }
    public Matrix Matrix { get { return m; } }

    protected TimeBasedAnimation animation = new TimeBasedAnimation();
    protected bool enabled = false;

    protected Matrix m = new Matrix();

    protected bool is3D;

    public MatrixAnimation(bool is3D)
    {
      this.is3D = is3D;
    }

    /// <summary>
    /// DoInitMatrix runs before the timer starts, so subclasses must set any field it reads, such
    /// as Direction, before calling this.
    /// </summary>
    public void Start(System.TimeSpan duration)
    {
      this.DoInitMatrix(ref m);
      this.animation.Start(duration, 1);
      this.enabled = true;
    }

    public virtual void Update(GameTime gameTime)
    {
      if (this.enabled)
      {
        this.animation.Update(gameTime);
        this.enabled = this.animation.Enabled;

        // The matrix is updated even on the frame the timer ends. DoFinished then overwrites it
        // with the exact end pose before OnFinished fires, so handlers see the final matrix.
        this.DoUpdateMatrix(ref m, animation.Position, gameTime);

        // are we done
        if (!this.enabled)
        {
          this.DoFinished(ref m);
          if (OnFinished != null)
            OnFinished(this, System.EventArgs.Empty);          
          
          this.enabled = false;
        }
      }
    }

    public event System.EventHandler OnFinished;

    protected virtual void DoInitMatrix(ref Matrix matrix)
    {
    }

    protected virtual void DoUpdateMatrix(ref Matrix matrix, float position, GameTime gameTime)
    {
    }

    protected virtual void DoFinished(ref Matrix m)
    {

    }

    protected float LerpValue(float a, float b, float p)
    {
      return MathHelper.Lerp(a, b, p);
    }
  }

  public class ReelWinAnimation : MatrixAnimation
  {
    public int Direction = 1;

    public ReelWinAnimation()
      : base(false)
    {
    }

    public void Start(int dir)
    {
      // Direction is set before base.Start because DoInitMatrix reads it to choose the start pose.
      this.Direction = dir;

      // Any dir other than 1 runs as the 350 ms reverse, but only -1 gets the shrunk start pose
      // from DoInitMatrix.
      if (dir == 1)
        base.Start(System.TimeSpan.FromMilliseconds(200));
      else
        base.Start(System.TimeSpan.FromMilliseconds(350));
    }

    protected override void DoUpdateMatrix(ref Matrix matrix, float position, GameTime gameTime)
    {
      var sp = 0.0f;
      var yp = 0.0f;

      // At position 0.5, sp is 0.1 and yp is 15, so both directions give scale 0.9 at (400, 255).
      // That is midway between full size at y 240 and 0.8 at y 270. Scale is applied before the
      // translations.
      sp = LerpValue(0, 0.2f, position);
      yp = LerpValue(0, 30, position);

      if (this.Direction == 1)
      { 
        matrix =
          Matrix.CreateScale(1.0f - sp) *
          Matrix.CreateTranslation(new Vector3(400, 240, 0)) *
          Matrix.CreateTranslation(new Vector3(0, yp, 0));
      }
      else
      {
        matrix = Matrix.CreateScale(0.8F + sp) *
          Matrix.CreateTranslation(new Vector3(400, 240, 0)) *
          Matrix.CreateTranslation(new Vector3(0, 30 - yp, 0));
      }
    }

    protected override void DoFinished(ref Matrix m)
    {
      if (this.Direction == 1)
        m = Matrix.CreateScale(0.8f) *
         Matrix.CreateTranslation(new Vector3(400, 270, 0));
      else
        m = Matrix.CreateTranslation(new Vector3(400, 240, 0));
    }

    protected override void DoInitMatrix(ref Matrix matrix)
    {
      if (this.Direction == -1)
        matrix = Matrix.CreateScale(0.8f) *
         Matrix.CreateTranslation(new Vector3(400, 270, 0));
      else
        matrix = Matrix.CreateTranslation(new Vector3(400, 240, 0));
    }
  }

  public class FeatureReelTranslateAnimation : MatrixAnimation
  {
    public int Direction = 1;

    /// <summary>
    /// These set the far pose: a translation of 190 along -Z and 20 along -Y, applied after the
    /// flip and 0.5178 scale, so the offsets are not scaled.
    /// </summary>
    private float _scale = 190;
    private float _yOffset = 20;

    public FeatureReelTranslateAnimation()
      : base(true)
    {
    }

    public void Start(int dir)
    {
      this.Direction = dir;

      if (dir == 1)
        base.Start(System.TimeSpan.FromMilliseconds(400));
      else
        base.Start(System.TimeSpan.FromMilliseconds(400));
    }

    protected override void DoUpdateMatrix(ref Matrix matrix, float position, GameTime gameTime)
    {
      var zp = 0.0f;
      var yp = 0.0f;

      // At position 0.25, zp is 47.5 and yp is 5. Direction 1 translates by (0, -5, -47.5) and the
      // reverse by (0, -15, -142.5), each a quarter of the way from its start pose.
      zp = LerpValue(0.0f, _scale, position);
      yp = LerpValue(0, _yOffset, position);

      if (this.Direction == 1)
      {
        matrix =
         Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F) *
         Matrix.CreateTranslation(0, -yp, -zp);
      }
      else
      {
        matrix =
         Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F) *
         Matrix.CreateTranslation(0, -_yOffset + yp, -_scale + LerpValue(0.0f, _scale, position));
      }
    }

    protected override void DoFinished(ref Matrix m)
    {
      if (this.Direction == 1)
        m = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F) *
         Matrix.CreateTranslation(0, -_yOffset, -_scale);
      else
        m = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F);
    }

    protected override void DoInitMatrix(ref Matrix matrix)
    {
      // With Direction -1 the start pose is the far pose that direction 1 ends in, so the two
      // directions retrace each other.
      if (this.Direction == -1)
        matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F) *
         Matrix.CreateTranslation(0, -_yOffset, -_scale);
      else
        matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F);
    }
  }

  public class FeatureReelRotationAnimation : MatrixAnimation
  {
    public event System.EventHandler OnRotateSwitch;

    private TimeBasedAnimation midRotate = new TimeBasedAnimation();
    /// <summary>
    /// -1 until the first Start sets 0. States 0 and 1 are the two turning halves, and state 2
    /// holds the rest pose.
    /// </summary>
    private int state = -1;

    private float _scale = 190;
    private float _yOffset = 20;
    private float _scaleOffset = 20;

    public FeatureReelRotationAnimation()
      : base(true)
    {
    }

    public void Start()
    {
      state = 0;
      // The outer 700 ms timer bounds the whole run and fires OnFinished. The two 300 ms midRotate
      // halves advance only inside DoUpdateMatrix, so state 2 holds the rest pose for about the
      // last 100 ms.
      base.Start(System.TimeSpan.FromMilliseconds(700));
      midRotate.Start(System.TimeSpan.FromMilliseconds(300), 1);
    }

    protected override void DoInitMatrix(ref Matrix matrix)
    {
      // Starts from the far pose that FeatureReelTranslateAnimation reaches with Direction 1.
      matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
            Matrix.CreateScale(0.5178F) *
            Matrix.CreateTranslation(0, -_yOffset, - _scale);
    }

    protected override void DoUpdateMatrix(ref Matrix matrix, float position, GameTime gameTime)
    {
      var zp = 0.0f;
      var yp = 0.0f;
      var rot = 0.0f;

      switch (state)
      {
        case 0:
          midRotate.Update(gameTime);

          rot = 0.0f;
          // SmoothStep eases the turn from 0° to -90° about Y while the reel backs off a further
          // 20 units, from z -190 to -210.
          rot = MathHelper.SmoothStep(0.0f, 90.0f, midRotate.Position);
          yp = MathHelper.Lerp(0.0f, _scaleOffset, midRotate.Position);

          matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
             Matrix.CreateScale(0.5178F) *
             Matrix.CreateRotationY(MathHelper.ToRadians(- (rot))) *
             Matrix.CreateTranslation(0, -_yOffset, -_scale - yp);

          if (!midRotate.Enabled)
          {
            // The half ends snapped to exactly -90°, where a plane lying in XY is edge-on.
            // OnRotateSwitch fires at that pose before the second half starts.
            matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
               Matrix.CreateScale(0.5178F) *
               Matrix.CreateRotationY(MathHelper.ToRadians(- (90f))) *
               Matrix.CreateTranslation(0, -_yOffset, -_scale - _scaleOffset);

            if (OnRotateSwitch != null)
              OnRotateSwitch(this, System.EventArgs.Empty);

            midRotate.Start(System.TimeSpan.FromMilliseconds(300), 1);
            state = 1;
          }
          break;
        case 1:
          midRotate.Update(gameTime);

          rot = 0.0f;
          rot = MathHelper.SmoothStep(0.0f, 89.3f, midRotate.Position);
          yp = MathHelper.Lerp(0.0f, _scaleOffset, midRotate.Position);

          // The second half starts at +89.3° on the opposite side and eases to 0° while z returns
          // from -210 to -190. At midRotate 0.5, SmoothStep gives 44.65, so the angle is 44.65°
          // and z is -200.
          matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
             Matrix.CreateScale(0.5178F) *
             Matrix.CreateRotationY(MathHelper.ToRadians(89.3f - (rot))) *
             Matrix.CreateTranslation(0, -_yOffset, -_scale - _scaleOffset + LerpValue(0.0f, _scaleOffset, midRotate.Position));

          if (!midRotate.Enabled)
          {
            matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
               Matrix.CreateScale(0.5178F) *
               Matrix.CreateTranslation(0, -_yOffset, -_scale);
            state = 2;
          }
          break;
        case 2:
          matrix = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
               Matrix.CreateScale(0.5178F) *
               Matrix.CreateTranslation(0, -_yOffset, -_scale);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The final matrix is the pose of state 2, where the closing translate starts.
    /// </summary>
    protected override void DoFinished(ref Matrix m)
    {
      m = Matrix.CreateScale(new Vector3(1.0f, -1.0f, 1.0f)) *
         Matrix.CreateScale(0.5178F) *
         Matrix.CreateTranslation(0, -_yOffset, -_scale);
    }
  }
}
