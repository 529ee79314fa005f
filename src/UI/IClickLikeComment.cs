using System;

namespace UI
{
    /// <summary>A screen that likes or unlikes a comment, then calls the row back to redraw.</summary>
    public interface IClickLikeComment
    {
        void OnClickLikeComment(Comment comment, Action onChange);
    }
}
