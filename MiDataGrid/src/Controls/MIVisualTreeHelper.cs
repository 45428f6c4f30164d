/*
 * Static helpers that search the WPF visual tree through VisualTreeHelper. Three of them search
 * depth first down from a node: by exact type, by Name, or for a Button with a given routed
 * command name. FindParent walks up to the nearest ancestor of a type. A null start node gives
 * null.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace TeltaTro.MelsaNex.Controls
{
	public class MIVisualTreeHelper
	{
		/// <summary>
		/// The match uses exact type equality, so an element of a subclass of T is not found,
		/// unlike FindParent, which uses a cast.
		/// </summary>
		public static T FindChild<T>(DependencyObject obj) where T : DependencyObject
		{
			if (null == obj)
				return null;

			DependencyObject child = null;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				child = VisualTreeHelper.GetChild(obj, i);

				// If the child is valid, match the type with the parameter.
				if (child != null)
				{
					if (child.GetType() == typeof(T))
						break;	// found it

					// Didn't find a matching object.
					// Look further down the visual tree for a match.
					child = FindChild<T>(child);

					// Found a match. Break out of the loop.
					if (child != null && child.GetType() == typeof(T))
						break;
				}
			}
			return child as T;
		}
		/// <summary>
		/// The search starts at the parent, so v itself is never returned. It stops with null once
		/// a parent is not a Visual.
		/// </summary>
		public static T FindParent<T>(Visual v) where T : Visual
		{
			if (v == null)
				return null;
			v = VisualTreeHelper.GetParent(v) as Visual;
			while (v != null)
			{
				T result = v as T;
				if (result != null)
					return result;
				v = VisualTreeHelper.GetParent(v) as Visual;
			}
			return null;
		}
		public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
		{
			if (null == parent)
				return null;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);

				string controlName = child.GetValue(FrameworkElement.NameProperty) as string;
				// The first element with this name ends the search. If that element is not a T,
				// null is returned without looking further.
				if (controlName == name)
					return child as T;

				T ctrl = FindVisualChildByName<T>(child, name);
				if (null != ctrl)
					return ctrl;
			}
			return null;
		}

		public static Button FindButtonByCommand(DependencyObject parent, string command)
		{
			if (null == parent)
				return null;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				Button ctrl = child as Button;
				if (null == ctrl)
				{
					ctrl = MIVisualTreeHelper.FindButtonByCommand(child, command);
					if (null != ctrl)
						return ctrl;
					continue;
				}

				// Only buttons whose Command is a RoutedUICommand are matched by its Name. A
				// matching-type button with a different command name is not searched inside.
				RoutedUICommand routedCmd = ctrl.Command as RoutedUICommand;
				if (null != routedCmd)
				{
					string buttonCommand = routedCmd.Name;
					if (buttonCommand == command)
						return ctrl;
				}
				else 
				{
					Button cmdButton = MIVisualTreeHelper.FindButtonByCommand(ctrl, command);
					if (null != cmdButton)
						return cmdButton;
				}
			}
			return null;
		}
	}
}
