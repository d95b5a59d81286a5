INSERT INTO Trip (Id, Title, DateStart, TimeStart, DateEnd, Days, TicketRate, DiscountPercentage, Picture, IsUpcoming, IsScheduled, IsCustomized) VALUES
(1, 'Hunza Valley', '2027-10-08', '08:00:00', '2027-10-11', 4, 10000, 10, NULL, 1, 0, 0),
(2, 'Swat Valley', '2027-10-22', '07:00:00', '2027-10-24', 3, 12000, 0, NULL, 1, 0, 0),
(3, 'Naran Kaghan', '2027-10-15', '07:30:00', '2027-10-17', 3, 8000, 0, NULL, 0, 1, 0),
(4, 'Murree Hills', '2027-11-05', '09:00:00', '2027-11-06', 2, 6000, 0, NULL, 0, 1, 0);

INSERT INTO Seat (TripId, Number, IsAvailable) VALUES
(1, 1, 0), (1, 2, 0), (1, 3, 1), (1, 4, 1), (1, 5, 1), (1, 6, 1), (1, 7, 1), (1, 8, 1),
(2, 1, 1), (2, 2, 1), (2, 3, 1), (2, 4, 1),
(3, 1, 1), (3, 2, 1), (3, 3, 1), (3, 4, 1),
(4, 1, 1), (4, 2, 1), (4, 3, 0), (4, 4, 0);

INSERT INTO Schedule (Id, TripId) VALUES (1, 1), (2, 3);

INSERT INTO ScheduleDay (Id, ScheduleId, Day, Date) VALUES
(1, 1, 1, '2027-10-08'), (2, 1, 2, '2027-10-09'), (3, 2, 1, '2027-10-15');

INSERT INTO ScheduleActivity (ScheduleDayId, Title, ShortDescription, Icon, Time) VALUES
(1, 'Lunch stop', 'Lunch on the motorway.', 'food.png', '13:00:00'),
(1, 'Departure', 'Bus leaves the office.', 'bus.png', '08:00:00'),
(2, 'Baltit Fort', 'Guided visit of the fort.', 'camera.png', '10:00:00'),
(3, 'Lake Saif-ul-Malook', 'Jeep ride to the lake.', 'jeep.png', '11:00:00');

INSERT INTO CustomizedTrip (Title, Days, TicketRate, TimeStart, TripId) VALUES
('Hunza Custom', 2, 9000, '08:00:00', 1);

INSERT INTO Coupon (Code, Discount, Expiry, StartFrom) VALUES
('SAVE10', 10, '2099-12-31', '2020-01-01'),
('OLD050', 50, '2020-01-01', '2019-01-01'),
('FUT020', 20, '2099-12-31', '2099-01-01'),
('NODATE', 10, NULL, NULL);

INSERT INTO NewsFeed (Title, Date, Picture, Url, Views) VALUES
('Why Hunza is best in autumn', '2026-11-01 10:00:00', NULL, 'http://localhost:14370/blog/3', 120),
('Ten things to pack for the northern areas', '2026-12-01 10:00:00', NULL, 'http://localhost:14370/blog/1', 45);

INSERT INTO [User] (Mobile, FullName, Email, City, Picture, DateTime, FirebaseMessagingToken, IsBlocked) VALUES
('03001234567', 'Ali Khan', 'ali@example.com', 'Lahore', NULL, '2026-01-01 10:00:00', '', 0),
('03009999999', 'Blocked User', 'blocked@example.com', 'Lahore', NULL, '2026-01-01 10:00:00', '', 1);

INSERT INTO Booking (Id, TripId, UserId, DateTime, NoOfSeats, SeatNumbers, DepartureDate, DepartureTime, DepartureCity, Status) VALUES
('ABCD112', 1, '03001234567', '2026-12-01 10:00:00', 2, '#1, #2', '2027-10-08', '08:00:00', 'Lahore', 'Pending Payment'),
('WXYZ434', 4, '03001234567', '2026-12-02 10:00:00', 2, '#3, #4', '2027-11-05', '09:00:00', 'Lahore', 'Pending Payment');

INSERT INTO PaymentDetail (BookingId, SeparateRoomCharges, Discount, TotalAmount, RemainingAmount, PaidAmount) VALUES
('ABCD112', 0, 0, 20000, 20000, 0),
('WXYZ434', 0, 0, 12000, 12000, 0);
