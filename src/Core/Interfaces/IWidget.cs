/*
 * Contract for a screen element in a parent-child tree: content loading and unloading, a per-frame
 * Update, Draw and PostRender passes on a SpriteBatch, touch input as a TouchCollection plus a
 * gesture list, focus, visibility and transition flags. AddedToManager and RemovedFromManager are
 * the hooks a manager calls on it.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace VALLALIN.Core.Interfaces
{
    public interface IWidget
    {        
        bool Visible { get; set; }
        bool ThreadedLoading { get; set; }        
        bool IsActive { get; }
        bool InTransition { get; }
        bool HasFocus { get; }
        bool NeedUpdate { get; }
        bool ExitFlag { get; }

        Color Color { get; }
        Vector2 Position { get; }
        IWidget Parent { get; set; }        
        string ContentName { get; }

        void LoadContent(ContentManager defaultContent);
        void UnLoadContent();
        void Update(GameTime gameTime);                
        void Draw(SpriteBatch batch);
        void PostRender(SpriteBatch batch);
        void HandleInput(TouchCollection touchState, List<GestureSample> gestures);
        void SetFocus();
        void KillFocus();
        void Initialize();

        void RegisterChild(IWidget widget);
        void UnregisterChild(IWidget widget);

        void AddedToManager();        
        void RemovedFromManager();        
    }
}
