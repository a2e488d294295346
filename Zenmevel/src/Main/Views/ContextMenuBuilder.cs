/*
 * Turns a tree of ContextMenuItemViewModel entries into WPF menu controls, either plain or styled
 * with resources found from a given element, and can attach a ContextMenu to its target and style
 * it. Both builders walk the model list in order and recurse into children, so the control tree
 * mirrors the model tree. Childless entries get a RelayCommand that wraps the model's command.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmevel.Core;
using Zenmevel.Core.OptionsWindow;

namespace Zenmevel.Main.Views
{
    internal class ContextMenuBuilder
    {
        /// <summary>
        /// An entry whose title equals a fixed resource string becomes a Separator, and its other
        /// fields are ignored. An entry with children becomes a submenu with no command of its own,
        /// so only childless entries run a command.
        /// </summary>
        public static void BuildMenuItems(ItemCollection items, List<ContextMenuItemViewModel> models)
        {
            foreach (var model in models)
            {
                if (model.Title == StringResources.GetString(17671))
                {
                    items.Add(new Separator());
                }
                else
                {
                    var MenuItem = new MenuItem
                    {
                        Header = model.Title
                    };

                    if (model.Children.Count > 0)
                    {
                        BuildMenuItems(MenuItem.Items, model.Children);
                    }
                    else
                    {
                        MenuItem.Command = new RelayCommand(model.Command);
                    }

                    items.Add(MenuItem);
                }
            }
        }

        public static void BuildStyledMenuItems(ItemCollection items, List<ContextMenuItemViewModel> models, FrameworkElement element)
        {
            // Both styles are looked up once and reused at every level of recursion, because the
            // same element is passed down; a resource that is not found gives null.
            var style = element.TryFindResource(StringResources.GetString(18048)) as Style;
            var itemContainerStyle = element.TryFindResource(StringResources.GetString(19572)) as Style;

            foreach (var model in models)
            {
                if (model.Title == StringResources.GetString(19934))
                {
                    var item = new Separator();
                    // Separators take the item container style only when the lookup found it.
                    if (itemContainerStyle != null)
                    {
                        item.Style = itemContainerStyle;
                    }

                    items.Add(item);
                }
                else
                {
                    // Style is set even when the lookup returned null, which leaves the item with
                    // its default style.
                    var MenuItem = new MenuItem
                    {
                        Header = model.Title,
                        Style = style
                    };

                    if (model.Children.Count > 0)
                    {
                        BuildStyledMenuItems(MenuItem.Items, model.Children, element);
                    }
                    else
                    {
                        MenuItem.Command = new RelayCommand(model.Command);
                    }

                    items.Add(MenuItem);
                }
            }
        }

        public static void ApplyContextMenuStyles(ContextMenu menu, FrameworkElement target)
        {
            menu.PlacementTarget = target;

            var contextMenuStyle = target.TryFindResource(StringResources.GetString(19914)) as Style;
            if (contextMenuStyle != null)
            {
                menu.Style = contextMenuStyle;
            }

            var itemContainerStyle = target.TryFindResource(StringResources.GetString(19743)) as Style;
            if (itemContainerStyle != null)
            {
                menu.ItemContainerStyle = itemContainerStyle;
            }
        }
    }
}
