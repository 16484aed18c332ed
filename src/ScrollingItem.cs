/*
 * Holds a position and an optional constant velocity for one scrolling layer. It moves either by
 * an offset the caller supplies or by its stored speed. Because it is a struct, calls such as
 * scrollers[i].Scroll() change the array element only when made directly on it; a copy in a local
 * variable would move only the copy.
 */
namespace RocketNarwhal
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal struct ScrollingItem
    {
        private Vector2 position;
        private Vector2 scrollSpeed;

        public Vector2 Position
        {
            get
            {
                return this.position;
            }

            set
            {
                this.position = value;
            }
        }

        public Vector2 ScrollSpeed
        {
            get
            {
                return this.scrollSpeed;
            }

            set
            {
                this.scrollSpeed = value;
            }
        }

        public ScrollingItem(Vector2 initPosition)
        {
            // With the speed left at zero, the parameterless Scroll does nothing, so such items
            // move only through Scroll(Vector2).
            this.position = initPosition;
            this.scrollSpeed = Vector2.Zero;
        }

        public ScrollingItem(Vector2 initPosition, float scrollRate)
        {
            this.position = initPosition;
            this.scrollSpeed = new Vector2(scrollRate, 0f);
        }

        // Custom Scroll Speed
        public void Scroll(Vector2 scrollSpeed)
        {
            // Adds the given offset without touching the stored ScrollSpeed.
            this.position += scrollSpeed;
        }

        public void Scroll()
        {
            this.position += this.ScrollSpeed;
        } 
    }
}
