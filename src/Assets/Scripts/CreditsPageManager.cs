/*
 * Builds one credits page at a time from a string key and passes fade-out, per-frame update and
 * disposal calls on to it. ShowCreditsPage matches the key against a fixed set of cases. Each case
 * builds a CreditsPage from an array of column view models, where each column holds sections made
 * of a header and lines of text, plus a fade-in duration. The only shared state is the single page
 * field. FadeOutPage, Update and Dispose all act on whatever page ShowCreditsPage last stored, and
 * they do nothing while no page is stored. The page's own Update runs only when the owner calls
 * Update here, and Dispose resets the field to null.
 */
using Assets.Scripts.UI.ViewModels.Credits;
using Assets.Scripts.UI.Windows.Credits;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds at most one page reference, and building a new page replaces it rather than adding to
    /// any list.
    /// </summary>
    public class CreditsPageManager
    {
        /// <summary>
        /// Null until a recognized key has been shown, and null again after Dispose; every
        /// forwarding method below checks it before use.
        /// </summary>
        private CreditsPage _activeCreditsPage;

        /// <summary>
        /// Keys are matched as exact, case-sensitive strings. An unknown key matches no case, so
        /// nothing is built and any previously stored page stays the active one. A new page only
        /// replaces the reference: this method itself calls neither FadeOut nor Dispose on the page
        /// it replaces. fadeInDuration defaults to 3.0 and is passed unchanged to every page.
        /// </summary>
        public void ShowCreditsPage(string name, float fadeInDuration = 3.0f)
        {
            // The five "intro-" keys pass only the columns and the fade-in duration. The eight
            // remaining keys also pass true, a string and true as extra constructor arguments, and
            // the CreditsPage constructor decides what those mean.
            switch (name)
            {
                // Smallest layout: one column holding one section with an empty header and a
                // single line.
                case "intro-presents":
                    // The outer array is the list of columns. Every case except "publisher" and
                    // "testing" gives it exactly one element.
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            // This column's sections; here there is only one.
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // Header is empty and Alignment is not set, so this section
                                    // keeps whatever default Alignment CreditsSectionViewModel
                                    // gives it.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Dorretra Games Presents"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration);
                    // Every case ends in break, so one call builds at most one page.
                    break;
                // Same single-section layout as "intro-presents", but with two lines instead of
                // one.
                case "intro-dorretra":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // Empty header again, so only the two lines make up the
                                    // content.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "A Game by",
                                        "Daniel Morrow and Kevin Hale"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration);
                    break;
                // Two sections in one column, each with an explicit Alignment: the first is tagged
                // UpperLeft and the second BottomRight, with two lines each and empty headers.
                case "intro-art":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // Alignment is set only in the "intro-art" and "intro-other"
                                    // cases. Every other section leaves it at the view model's
                                    // default.
                                    Header = "",
                                    Alignment = CreditsAlignment.UpperLeft,
                                    Lines = new[]
                                    {
                                        "Graphics by GRIDTILE, Nora Whitfield,",
                                        "Tessa Brandt, Olly K, Quillmancer, Pixo4821"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "",
                                    Alignment = CreditsAlignment.BottomRight,
                                    Lines = new[]
                                    {
                                        "Music by Helen Carver and Peter Lindqvist",
                                        "Audio by Mark Ellison"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration);
                    break;
                // Same shape as "intro-art": an UpperLeft section followed by a BottomRight
                // section, each with two lines and an empty header.
                case "intro-other":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The first line of each section here works as its own title,
                                    // because the header is empty.
                                    Header = "",
                                    Alignment = CreditsAlignment.UpperLeft,
                                    Lines = new[]
                                    {
                                        "Media and Development by",
                                        "Jenna Castell"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "",
                                    Alignment = CreditsAlignment.BottomRight,
                                    Lines = new[]
                                    {
                                        "Editing by",
                                        "Laura Penn and Valdren"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration);
                    break;
                // The last intro key, and the first case with non-empty headers: two sections of
                // three and four lines.
                case "intro-thanks":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The same three names appear again under this header in the
                                    // "testing" case. Editing one does not update the other.
                                    Header = "Consulting",
                                    Lines = new[]
                                    {
                                        "Gordon Reeve Ashby",
                                        "QuietLanterns",
                                        "Martin Colby"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Special Thanks to",
                                    Lines = new[]
                                    {
                                        "Diane Foster",
                                        "Simon Keller",
                                        "Owen",
                                        "EasyRPG"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration);
                    break;
                // Four single-line sections, each under its own header. From this case on, every
                // case passes the three extra constructor arguments.
                case "dorretra":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The headers here act as role titles, and each section's
                                    // Lines holds only the names under that role.
                                    Header = "Written and Created by",
                                    Lines = new[]
                                    {
                                        "Daniel Morrow"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Coding by",
                                    Lines = new[]
                                    {
                                        "Kevin Lane Hale"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Published by",
                                    Lines = new[]
                                    {
                                        "TORREVIA Entertainment"
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Made with",
                                    Lines = new[]
                                    {
                                        "Unity"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // The string argument is empty here. It is empty in every non-intro case
                    // except "publisher" and "testing".
                    break;
                // One of only two pages with two columns. Each column has a single section with an
                // empty header, and role titles and names are mixed together as plain lines, with
                // empty strings as spacers.
                case "publisher":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The left column has 12 entries: four groups of a title
                                    // followed by names, with 3 empty strings between the groups
                                    // and none at the end.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Developer Relations",
                                        "Arjun Mehta",
                                        "Carl Weston",
                                        "",
                                        "Localization Manager",
                                        "Brian Tolle",
                                        "",
                                        "Advisor",
                                        "Frank Ober",
                                        "",
                                        "Japanese Translation, LQA Tester",
                                        "Yumi Sato",
                                    }
                                }
                            }
                        },
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The right column also has 12 entries, but only 6 are text.
                                    // Its double blanks and three trailing blanks bring the count
                                    // up to the left column's 12.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "PR & Marketing",
                                        "Ethan Marsh",
                                        "",
                                        "",
                                        "Streaming Producer",
                                        "Neil Dorsey",
                                        "",
                                        "Japanese Proofreader",
                                        "Ken Mori",
                                        "",
                                        "",
                                        "",
                                    }
                                }
                            }
                        }
                    }, fadeInDuration, true, "TORREVIA Entertainment", true);
                    // The string argument is non-empty here, unlike the single-column non-intro
                    // pages.
                    break;
                // One of only two cases that set RowHeight; this one uses 22, and "thanks" uses
                // 20.
                case "graphics":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // RowHeight applies to this section only. Sections that omit
                                    // it keep the view model's default value.
                                    Header = "Original Graphics by",
                                    RowHeight = 22,
                                    Lines = new[]
                                    {
                                        "GRIDTILE",
                                        "Nora Whitfield",
                                        "Tessa Brandt",
                                        "Olly K",
                                        "Quillmancer",
                                        "Pixo4821"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // Uses the same trailing arguments as "dorretra": true, an empty string and
                    // true.
                    break;
                // Four sections in one column. The last has an empty header and carries its title
                // in its first line instead.
                case "music":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // These names also appear on the "intro-art" page, but as part
                                    // of a combined line there. The two strings are separate and
                                    // must be edited separately.
                                    Header = "Music",
                                    Lines = new[]
                                    {
                                        "Helen Carver",
                                        "Peter Lindqvist",
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Audio",
                                    Lines = new[]
                                    {
                                        "Mark Ellison",
                                    }
                                },

                                new CreditsSectionViewModel
                                {
                                    Header = "Additional Music and Audio by",
                                    Lines = new[]
                                    {
                                        "Various Artists at Envato Market",
                                    }
                                },

                                new CreditsSectionViewModel
                                {
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Song of Azariel by",
                                        "The Ember Tide",
                                    }
                                },
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // The trailing comma inside the Sections array initializer is valid C# and
                    // adds no extra element.
                    break;
                // Two columns, each starting with 8 names. The left column then adds a spacer
                // section: a header of one space and 3 empty lines. The right column then has
                // "Consulting" with 3 names. Both columns therefore have 8 lines, then a header,
                // then 3 rows.
                case "testing":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            // The left column's sections: the 8 names, then the spacer section.
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The header is empty, so the 8 names start at the top of the
                                    // column. The right column's first section does the same.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Laura Penn",
                                        "Diane Foster",
                                        "Philip J. Monroe",
                                        "Victor Lang",
                                        "Darren Voss",
                                        "Robert Kaminsky",
                                        "Colin Grant",
                                        "Amy Fletcher",
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = " ",
                                    // Add additional rows for alignment
                                    Lines = new[]
                                    {
                                        "",
                                        "",
                                        "",
                                    }
                                },
                            }
                        },
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // The right column's first section. It has 8 names, like the
                                    // left column, so the sections that follow begin at the same
                                    // row count.
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Valdren",
                                        "WyvernXP",
                                        "Owen",
                                        "Sam Whitley",
                                        "Morvena",
                                        "Lucas Brennan",
                                        "Greg Alder",
                                        "quorbax",
                                    }
                                },
                                new CreditsSectionViewModel
                                {
                                    Header = "Consulting",
                                    FullWidth = true,
                                    Lines = new[]
                                    {
                                        "Gordon Reeve Ashby",
                                        "QuietLanterns",
                                        "Martin Colby"
                                    }
                                },
                            }
                        },
                    }, fadeInDuration, true, "Tested by", true);
                    // The string argument is non-empty here; the other such case is "publisher".
                    break;
                // A single section of five lines with RowHeight 20 and an empty header.
                case "thanks":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    // RowHeight is 20 here, against 22 on the "graphics" page;
                                    // every other section leaves it unset.
                                    Header = "",
                                    RowHeight = 20,
                                    Lines = new[]
                                    {
                                        "Special Thanks",
                                        "to",
                                        "Everyone that helped support",
                                        "and encouraged the completion of",
                                        "this project."
                                    }
                                },
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // Uses the same trailing arguments as the other single-column non-intro pages.
                    break;
                // A title card: one column, one section, one line. It uses the extra arguments
                // true, an empty string and true.
                case "arafell":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Ara Fell"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // Same trailing arguments as "prologue", so the two title cards differ only in
                    // their text.
                    break;
                // A second single-line title card, built the same way as "arafell".
                case "prologue":
                    _activeCreditsPage = new CreditsPage(new[]
                    {
                        new CreditsColumnViewModel
                        {
                            Sections = new[]
                            {
                                new CreditsSectionViewModel
                                {
                                    Header = "",
                                    Lines = new[]
                                    {
                                        "Prologue"
                                    }
                                }
                            }
                        }
                    }, fadeInDuration, true, "", true);
                    // This is the final case. There is no default branch, so any other key leaves
                    // the field as it was.
                    break;
            }
        }

        /// <summary>
        /// The default duration is 2.75, a little shorter than the 3.0 fade-in default. The field
        /// is not cleared here, so Update keeps passing calls to the fading page until Dispose or a
        /// new ShowCreditsPage call replaces it.
        /// </summary>
        public void FadeOutPage(float fadeOutDuration = 2.75f)
        {
            // With no page shown, or after Dispose, the call does nothing.
            if (_activeCreditsPage != null)
                _activeCreditsPage.FadeOut(fadeOutDuration);
        }

        /// <summary>
        /// The owner must call this for the active page's own Update to run. It passes the call on
        /// once per call, and does nothing while the field is null.
        /// </summary>
        public void Update()
        {
            if (_activeCreditsPage != null)
                _activeCreditsPage.Update();
        }

        /// <summary>
        /// Disposes the active page and drops the reference. A second call, or a call before any
        /// page is shown, finds the field null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_activeCreditsPage != null)
            {
                // Dispose runs before the field is cleared, so the page is still reachable when
                // its own Dispose runs.
                _activeCreditsPage.Dispose();
                // After this, FadeOutPage and Update no longer reach the disposed page, and the
                // next ShowCreditsPage call starts from an empty field.
                _activeCreditsPage = null;
            }
        }
    }
}
