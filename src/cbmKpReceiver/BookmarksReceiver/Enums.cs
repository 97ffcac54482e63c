public enum BookmarkReaction {  eDoNothing = 0,                 // do nothing with the bookmark
                                eDisplayFadingDialog,           // display fading bookmark dialog
                                eDisplayList,                   // display list of bookmarks
                                eDisplayPopupDialog,            // display popup bookmark dialog
                            };
