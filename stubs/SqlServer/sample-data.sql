-- Sample data for the start command: upcoming and scheduled trips with seats and schedules,
-- customized destinations, coupons (valid, expired, not yet applicable) and blog posts.

INSERT INTO Trip (Id, Title, DateStart, TimeStart, DateEnd, Days, TicketRate, DiscountPercentage, Picture, IsUpcoming, IsScheduled, IsCustomized) VALUES
(1, 'Hunza Valley', '2027-10-08', '08:00:00', '2027-10-11', 4, 18000, 10, NULL, 1, 0, 0),
(2, 'Swat & Kalam', '2027-10-22', '07:00:00', '2027-10-24', 3, 14000, 0, NULL, 1, 0, 0),
(3, 'Skardu & Deosai', '2027-11-05', '06:30:00', '2027-11-09', 5, 25000, 15, NULL, 1, 0, 0),
(4, 'Naran & Kaghan', '2027-10-15', '07:30:00', '2027-10-17', 3, 12000, 5, NULL, 0, 1, 0),
(5, 'Murree & Nathia Gali', '2027-10-29', '09:00:00', '2027-10-30', 2, 8000, 0, NULL, 0, 1, 0),
(6, 'Fairy Meadows', '2027-11-19', '06:00:00', '2027-11-21', 3, 16000, 10, NULL, 0, 1, 0),
(7, 'Neelum Valley', '2027-12-03', '07:00:00', '2027-12-04', 2, 13000, 0, NULL, 0, 1, 0);

INSERT INTO Seat (TripId, Number, IsAvailable)
WITH RECURSIVE n(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM n WHERE x < 20)
SELECT Trip.Id, n.x, CASE
    WHEN Trip.Id = 1 AND n.x IN (1, 2, 7, 8) THEN 0
    WHEN Trip.Id = 2 AND n.x IN (5, 6) THEN 0
    WHEN Trip.Id = 3 AND n.x IN (1, 2, 3, 4, 11, 12) THEN 0
    WHEN Trip.Id = 4 AND n.x IN (9, 10) THEN 0
    WHEN Trip.Id = 6 AND n.x IN (1, 2, 3) THEN 0
    ELSE 1 END
FROM Trip JOIN n ON n.x <= CASE WHEN Trip.Id IN (2, 5, 7) THEN 12 WHEN Trip.Id IN (1, 4) THEN 16 ELSE 20 END
ORDER BY Trip.Id, n.x;

INSERT INTO Schedule (Id, TripId) VALUES (1, 1), (2, 2), (3, 3), (4, 4), (5, 5), (6, 6), (7, 7);

INSERT INTO ScheduleDay (Id, ScheduleId, Day, Date) VALUES
(1, 1, 1, '2027-10-08'), (2, 1, 2, '2027-10-09'), (3, 1, 3, '2027-10-10'), (4, 1, 4, '2027-10-11'),
(5, 2, 1, '2027-10-22'), (6, 2, 2, '2027-10-23'), (7, 2, 3, '2027-10-24'),
(8, 3, 1, '2027-11-05'), (9, 3, 2, '2027-11-06'), (10, 3, 3, '2027-11-07'), (11, 3, 4, '2027-11-08'), (12, 3, 5, '2027-11-09'),
(13, 4, 1, '2027-10-15'), (14, 4, 2, '2027-10-16'), (15, 4, 3, '2027-10-17'),
(16, 5, 1, '2027-10-29'), (17, 5, 2, '2027-10-30'),
(18, 6, 1, '2027-11-19'), (19, 6, 2, '2027-11-20'), (20, 6, 3, '2027-11-21'),
(21, 7, 1, '2027-12-03'), (22, 7, 2, '2027-12-04');

INSERT INTO ScheduleActivity (ScheduleDayId, Title, ShortDescription, Icon, Time) VALUES
(1, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '08:00:00'),
(1, 'Lunch', 'Lunch break on the motorway.', 'food.png', '13:00:00'),
(1, 'Night stay', 'Hotel check-in at Chilas.', 'hotel.png', '21:00:00'),
(2, 'Karakoram Highway', 'Drive along the Indus to Karimabad.', 'bus.png', '07:00:00'),
(2, 'Baltit Fort', 'Guided visit of the fort.', 'camera.png', '16:00:00'),
(3, 'Attabad Lake', 'Boating on the lake.', 'boat.png', '09:00:00'),
(3, 'Passu Cones', 'Photo stop at the cones.', 'camera.png', '14:00:00'),
(3, 'Bonfire', 'Dinner and bonfire at the hotel.', 'food.png', '20:00:00'),
(4, 'Breakfast', 'Breakfast and check-out.', 'food.png', '07:30:00'),
(4, 'Return', 'Bus leaves for Lahore.', 'bus.png', '09:00:00'),
(5, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '07:00:00'),
(5, 'Night stay', 'Hotel check-in at Mingora.', 'hotel.png', '19:00:00'),
(6, 'Kalam Valley', 'Drive to Kalam along the Swat river.', 'bus.png', '08:00:00'),
(6, 'Mahodand Lake', 'Jeep ride to the lake.', 'jeep.png', '11:00:00'),
(6, 'Trout dinner', 'Dinner by the river.', 'food.png', '20:00:00'),
(7, 'Malam Jabba', 'Chairlift ride.', 'camera.png', '09:00:00'),
(7, 'Return', 'Bus leaves for Lahore.', 'bus.png', '15:00:00'),
(8, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '06:30:00'),
(8, 'Night stay', 'Hotel check-in at Besham.', 'hotel.png', '21:00:00'),
(9, 'Skardu', 'Drive to Skardu.', 'bus.png', '07:00:00'),
(9, 'Dinner', 'Dinner at the hotel.', 'food.png', '20:00:00'),
(10, 'Shangrila Resort', 'Visit of the Lower Kachura lake.', 'boat.png', '10:00:00'),
(10, 'Skardu Fort', 'Hike up to the fort.', 'hiking.png', '15:00:00'),
(11, 'Deosai Plains', 'Jeep ride to Sheosar lake.', 'jeep.png', '08:00:00'),
(11, 'Picnic lunch', 'Lunch on the plains.', 'food.png', '13:00:00'),
(11, 'Back to Skardu', 'Jeeps return to the hotel.', 'jeep.png', '17:00:00'),
(12, 'Breakfast', 'Breakfast and check-out.', 'food.png', '07:00:00'),
(12, 'Return', 'Bus leaves for Lahore.', 'bus.png', '08:00:00'),
(13, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '07:30:00'),
(13, 'Night stay', 'Hotel check-in at Naran.', 'hotel.png', '20:00:00'),
(14, 'Saif-ul-Malook', 'Jeep ride to the lake.', 'jeep.png', '09:00:00'),
(14, 'Babusar Top', 'Drive to the pass.', 'bus.png', '14:00:00'),
(14, 'Barbecue', 'Dinner by the Kunhar river.', 'food.png', '20:00:00'),
(15, 'Shogran', 'Stop at Shogran on the way back.', 'camera.png', '10:00:00'),
(15, 'Return', 'Bus leaves for Lahore.', 'bus.png', '13:00:00'),
(16, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '09:00:00'),
(16, 'Mall Road', 'Evening walk on the Mall.', 'hiking.png', '17:00:00'),
(16, 'Night stay', 'Hotel check-in at Murree.', 'hotel.png', '21:00:00'),
(17, 'Pipeline Track', 'Walk from Dunga Gali to Ayubia.', 'hiking.png', '09:00:00'),
(17, 'Return', 'Bus leaves for Lahore.', 'bus.png', '15:00:00'),
(18, 'Departure', 'Bus leaves from the Lahore office.', 'bus.png', '06:00:00'),
(18, 'Night stay', 'Hotel check-in at Chilas.', 'hotel.png', '21:00:00'),
(19, 'Raikot Bridge', 'Jeep ride to Tato village.', 'jeep.png', '07:00:00'),
(19, 'Trek', 'Trek up to Fairy Meadows.', 'hiking.png', '10:00:00'),
(19, 'Camping', 'Dinner and night in huts facing Nanga Parbat.', 'hotel.png', '19:00:00'),
(20, 'Beyal Camp', 'Morning trek to the viewpoint.', 'hiking.png', '07:00:00'),
(20, 'Return', 'Trek down and bus to Lahore.', 'bus.png', '13:00:00'),
(21, 'Departure', 'Bus leaves from the Islamabad office.', 'bus.png', '07:00:00'),
(21, 'Keran', 'Stop by the Neelum river.', 'camera.png', '13:00:00'),
(21, 'Night stay', 'Hotel check-in at Sharda.', 'hotel.png', '20:00:00'),
(22, 'Arang Kel', 'Chairlift and walk to the village.', 'hiking.png', '09:00:00'),
(22, 'Return', 'Bus leaves for Islamabad.', 'bus.png', '14:00:00');

INSERT INTO CustomizedTrip (Title, Days, TicketRate, TimeStart, TripId) VALUES
('Hunza Valley', 4, 20000, '08:00:00', 1),
('Swat & Kalam', 3, 15000, '07:00:00', 2),
('Naran & Kaghan', 3, 13000, '07:30:00', 4);

INSERT INTO Coupon (Code, Discount, Expiry, StartFrom) VALUES
('SAVE10', 10, '2099-12-31', '2020-01-01'),
('OLD050', 50, '2020-12-31', '2020-01-01'),
('FUT020', 20, '2099-12-31', '2099-01-01');

INSERT INTO NewsFeed (Title, Date, Picture, Url, Views) VALUES
('Ten things to pack for the northern areas', '2026-09-10 10:00:00.000', NULL, 'http://localhost:14370/blog/1', 1250),
('A weekend in Murree and Nathia Gali', '2026-10-02 09:30:00.000', NULL, 'http://localhost:14370/blog/2', 840),
('Why Hunza is best in autumn', '2026-11-18 18:00:00.000', NULL, 'http://localhost:14370/blog/3', 2310);
