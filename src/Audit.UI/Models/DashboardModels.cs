/*
 * Plain data holders for dashboard content: cards with images, overlay text and nested
 * subsections, plus linked item sections with a title and image.
 */
using System.Collections.Generic;

namespace Audit.UI
{

    public class CardItem
    {
        public string ImageUrl { get; set; }
        public string FallbackImageUrl { get; set; }
        public string OverlayText { get; set; }
        public string CardText { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new card can have subsections added or enumerated without
        /// a null check.
        /// </summary>
        public List<Subsection> Subsections { get; set; } = new List<Subsection>();
    }
    public class Subsection
    {
        public string Text { get; set; }
    }
    public class ItemSection
    {
        public string Url { get; set; }
        public string ImageSrc { get; set; }
        public string OverlayText { get; set; }
        public string Title { get; set; }
    }


}
