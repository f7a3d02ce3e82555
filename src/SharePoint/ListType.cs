/*
 * Lists the kinds of list as explicit integer values, grouped by hundreds with gaps such as 203
 * and 205. Each member therefore maps to a fixed number, not to its position in the declaration.
 */
using System;

namespace SharePoint
{
[System.SerializableAttribute()]
public enum ListType {
	
	GenericList = 100,
	
	DocumentLibrary = 101,
	
	Survey = 102,
	
	LinksList = 103,
	
	AnnouncementsList = 104,
	
	ContactsList = 105,
	
	EventsList = 106,
	
	TasksList = 107,
	
	DiscussionBoard = 108,
	
	MeetingSeriesList = 200,
	
	MeetingAgendaList = 201,
	
	MeetingAttendeesList = 202,
	
	MeetingDecisionsList = 204,
	
	MeetingObjectivesList = 207,
	
	MeetingTextBox = 210,
	
	MeetingThingsToBringList = 211,
	
	MeetingWorkspacePagesList = 212,
	
	BlogPostsList = 301,
}
}
