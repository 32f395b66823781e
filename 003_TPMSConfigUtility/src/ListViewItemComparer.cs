/*
 * Orders ListView items numerically by parsing each item's Text as an unsigned integer, so "10"
 * sorts after "9"; text that isn't a number makes UInt32.Parse throw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace TPMSConfigUtility
{
    class ListViewItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // convert to unsigned integers
            uint first = UInt32.Parse(((ListViewItem)x).Text);
            uint second = UInt32.Parse((((ListViewItem)y).Text));

            if (first > second)
            {
                return 1;
            }
            else if (first < second)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
