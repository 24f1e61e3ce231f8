// Part of the host program that stands in for the phone: its touch screen, what a user sees and taps on a page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Fenlerel.Host
{
    /// <summary>
    /// The phone's touch screen: what a user sees and taps on a page: its elements (table cells, list rows and grouped lists' rows included) and their taps.
    /// </summary>
    public static class Screen
    {
        public static IEnumerable<Element> Elements(this Element root)
        {
            yield return root;
            IEnumerable<Element> children = ((IElementController)root).LogicalChildren;
            if (root is TableView table)
                children = table.Root.SelectMany(section => section);
            if (root is IListViewController headed)
                children = children.Concat(new[] { headed.HeaderElement, headed.FooterElement }.Where(e => e != null));
            if (root is ListView list && list.ItemsSource != null)
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                children = children.Concat(!list.IsGroupingEnabled ? rows.Cast<Element>()
                    : rows.Cast<Element>().SelectMany((header, i) => new[] { header }.Concat(rows.GetGroup(i).Cast<Element>())));
            }
            foreach (var child in children.ToList())
                foreach (var element in child.Elements())
                    yield return element;
        }

        public static T Find<T>(this Element root, Func<T, bool> match = null) where T : Element =>
            root.Elements().OfType<T>().FirstOrDefault(e => (match == null || match(e)) && Visible(e));

        /// <summary>
        /// The visible element showing this text (a button, label or cell).
        /// </summary>
        public static Element FindText(this Element root, string text) =>
            root.Elements().FirstOrDefault(e => Visible(e) && TextOf(e) == text);

        public static string TextOf(Element e) =>
            e is Button b ? b.Text : e is Label l ? l.Text : e is TextCell t ? t.Text :
            e.GetType().GetProperty("Text")?.GetValue(e) as string;

        public static bool Visible(Element e)
        {
            for (var x = e; x != null; x = x.Parent)
                if (x is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        /// <summary>
        /// Taps the element as a finger would: the nearest of it and its parents that takes a tap, be it a button's
        /// click, a context action, a tap gesture or a cell's tap (a list row, grouped lists too).
        /// </summary>
        public static void Tap(this Element element)
        {
            for (var x = element; x != null; x = x.Parent)
            {
                switch (x)
                {
                    case IButtonController button when x is Button || x is ImageButton:
                        button.SendClicked();
                        return;
                    case MenuItem item:
                        ((IMenuItemController)item).Activate();
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        return;
                    case Cell cell when cell.Parent is ListView list && list.IsGroupingEnabled:
                        var place = ((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGroupAndIndexOfItem(cell.BindingContext);
                        list.NotifyRowTapped(place.Item1, place.Item2, cell);
                        return;
                    case Cell cell when cell.Parent is ListView list:
                        list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                        return;
                    case Cell cell:
                        typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cell, null);
                        return;
                }
            }
            throw new InvalidOperationException("Nothing to tap on " + element);
        }

        public static void TapText(this Element root, string text) =>
            (root.FindText(text) ?? throw new InvalidOperationException("No \"" + text + "\" on screen")).Tap();
    }
}
